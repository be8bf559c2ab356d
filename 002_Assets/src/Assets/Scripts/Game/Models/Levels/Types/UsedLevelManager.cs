/*
 * Adds nothing to InGameAdBombSpawningLevelManager and behaves exactly as that class.
 */
namespace Assets.Scripts.Game.Models.Levels.Types
{
	public class UsedLevelManager : InGameAdBombSpawningLevelManager
	{

	}
}
