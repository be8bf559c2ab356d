/*
 * Six ranking kinds valued 0–5; Global and Chapter each have a Facebook counterpart.
 */
namespace Assets.Scripts.Data
{
	public enum RankingTypes
	{
		None = 0,
		Global = 1,
		GlobalFacebook = 2,
		Local = 3,
		Chapter = 4,
		ChapterFacebook = 5,
	}
}
