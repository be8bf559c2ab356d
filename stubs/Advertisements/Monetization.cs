// Stand-in for UnityEngine.Monetization (ad service): supported, initialised on Initialize.
namespace UnityEngine.Monetization
{
    public static class Monetization
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode) => isInitialized = true;
    }
}
