/*
 * Tutorial animation steps valued 0–11, covering cube, hand, row, faller space and basis
 * animations, with None as the zero default.
 */
namespace Assets.Scripts.Game.Views.UI.Tutorial
{
	public enum TutorialAnimationType
	{
		None = 0,
		CubeAppear = 1,
		HandAppear = 2,
		HandClick = 3,
		HandClickHold = 4,
		HandRelease = 5,
		RowAppear = 6,
		FallerSpaceAppear = 7,
		BasisFillAppear = 8,
		BasisLAnimation = 9,
		BasisIAnimation = 10,
		InverseL = 11
	}
}
