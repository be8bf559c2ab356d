/*
 * A plain data object holding the latest version string and an integer status for Android and for
 * iOS.
 */
namespace Data.Dto
{
    public class LatestVersion
    {
        public string android_version { get; set; }
        public int android_status { get; set; }
        public string ios_version { get; set; }
        public int ios_status { get; set; }
    }
}
