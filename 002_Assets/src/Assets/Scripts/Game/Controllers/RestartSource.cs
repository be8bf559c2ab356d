/*
 * What triggered a restart: Pause or GameOver, with None as zero default.
 */
namespace Assets.Scripts.Game.Controllers
{
	public enum RestartSource
	{
		None = 0,
		Pause = 1,
		GameOver = 2
	}
}
