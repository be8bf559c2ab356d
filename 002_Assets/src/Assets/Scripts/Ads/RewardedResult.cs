/*
 * Outcome of a rewarded ad, with fixed values: Finnished 0, Skipped 1, Error 2.
 */
namespace Assets.Scripts.Ads
{
	public enum RewardedResult
	{
		Finnished = 0,
		Skipped = 1,
		Error = 2,
	}
}
