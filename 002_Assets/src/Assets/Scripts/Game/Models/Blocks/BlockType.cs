/*
 * Block states valued 0–8; None is zero, the default for unset fields.
 */
namespace Assets.Scripts.Game.Models.Blocks
{
	public enum BlockType
	{
		None = 0,
		Faller = 1,
		Basis = 2,
		NextBasis = 3,
		Solidated = 4,
		Unstable = 5,
		Topping = 6,
		Spilled = 7,
		Destroyed = 8
	}
}
