// Stand-in for UnityEngine.Monetization (ad service): supported, initialised on Initialize.
// A device without the service: ADS_UNSUPPORTED=1 in the environment makes isSupported false.
namespace UnityEngine.Monetization
{
    public static class Monetization
    {
        public static bool isSupported => System.Environment.GetEnvironmentVariable("ADS_UNSUPPORTED") != "1";
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode) => isInitialized = true;
    }
}
