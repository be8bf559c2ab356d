/*
 * Byte-backed in-game ad kinds starting at 1, so zero names no member.
 */
namespace Assets.Scripts.Game.Models.Data
{
	public enum InGameAdTypes : byte
	{
		AdBlock = 0x01,
		AdBomb = 0x02,
		WaC = 0x03,
		Leaderboard = 0x04,
		BlockBomb = 0x05,
		InterstitialAd = 0x06
	}
}
