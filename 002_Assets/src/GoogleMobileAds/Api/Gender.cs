/*
 * Ad targeting gender values Unknown, Male and Female, implicitly numbered 0–2.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
