/*
 * Bomb kinds BlockBomb and AdBomb, with None as the zero default.
 */
namespace Assets.Scripts.Game.Models.Data
{
	public enum BombType
	{
		None = 0,
		BlockBomb = 1,
		AdBomb = 2
	}
}
