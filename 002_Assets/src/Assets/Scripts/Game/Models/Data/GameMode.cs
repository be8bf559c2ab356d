/*
 * Game modes valued 0–4, including LoadLast; None is the zero default.
 */
namespace Assets.Scripts.Game.Models.Data
{
	public enum GameMode
	{
		None = 0,
		LoadLast = 1,
		Classic = 2,
		Speed = 3,
		Tutorial = 4
	}
}
