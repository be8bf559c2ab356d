/*
 * Places a rank can appear, valued 0–3; None is zero, the default.
 */
namespace Assets.Scripts.Data
{
	public enum RankShowLocation
	{
		None = 0,
		ChapterSelect = 1,
		Victory = 2,
		ProfilePage = 3,
	}
}
