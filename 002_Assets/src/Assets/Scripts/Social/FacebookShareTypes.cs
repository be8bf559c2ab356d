/*
 * Byte-backed Facebook share modes: ShareOnWall is zero, ShareAction is one.
 */
namespace Assets.Scripts.Social
{
	public enum FacebookShareTypes : byte
	{
		ShareOnWall = 0x00,
		ShareAction = 0x01
	}
}
