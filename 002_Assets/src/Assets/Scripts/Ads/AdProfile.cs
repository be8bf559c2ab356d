/*
 * Names three ad profiles, numbered 0, 1 and 2 implicitly in declaration order.
 */
namespace Assets.Scripts.Ads
{
	public enum AdProfile
	{
		AdMob,
		UnityAds,
		AdmobUnity,
	}
}
