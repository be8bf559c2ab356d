/*
 * Tutorial ghost block animation states: Appear or Disappear, with None as zero.
 */
namespace Assets.Scripts.Game.Views.UI.Tutorial
{
	public enum TutorialBlockGhostAnimationType
	{
		None = 0,
		Appear = 1,
		Disappear = 2
	}
}
