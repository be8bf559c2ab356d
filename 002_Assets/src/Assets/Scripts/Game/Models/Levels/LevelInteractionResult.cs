/*
 * Result of a level interaction: None, Erase, Draw or Drop, valued 0–3.
 */
namespace Assets.Scripts.Game.Models.Levels
{
	public enum LevelInteractionResult 
	{
		None = 0,
		Erase = 1,
		Draw = 2,
		Drop = 3,

	}
}
