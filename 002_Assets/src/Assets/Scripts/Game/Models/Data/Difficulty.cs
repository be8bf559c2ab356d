/*
 * Three difficulty levels valued 0–2; Easy is zero, so it is the default.
 */
namespace Assets.Scripts.Game.Models.Data
{
	public enum Difficulty
	{
		Easy = 0,
		Medium = 1,
		Hard = 2,
	}
}
