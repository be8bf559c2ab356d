/*
 * Tutorial kinds; BasicTutorial is the only member besides the zero default None.
 */
namespace Assets.Scripts.Game.Models.Data
{
	public enum TutorialType
	{
		None = 0,
		BasicTutorial = 1,
	}
}
