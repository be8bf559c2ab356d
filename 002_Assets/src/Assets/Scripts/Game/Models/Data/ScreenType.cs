/*
 * Screen kinds valued 0–5; None is zero, followed by settings, badges and three leaderboards.
 */
namespace Assets.Scripts.Game.Models.Data
{
	public enum ScreenType
	{
		None = 0,
		Settings = 1,
		Badges = 2,
		LeaderBoardGlobal = 3,
		LeaderBoardLocal = 4,
		LeaderBoardFriends = 5,
	}
}
