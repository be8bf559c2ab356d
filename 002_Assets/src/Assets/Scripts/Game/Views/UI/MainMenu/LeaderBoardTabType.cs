/*
 * Leaderboard tabs valued 0–2; Global is zero and so the default value.
 */
namespace Assets.Scripts.Game.Views.UI.MainMenu
{
	public enum LeaderboardTabType
	{
		Global = 0,
		Local = 1,
		Friends = 2
	}
}
