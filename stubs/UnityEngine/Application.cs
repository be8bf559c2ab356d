// Stand-in for UnityEngine.Application: a phone build; OpenURL only records the address.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // Every address passed to OpenURL, in order, so a run can print them.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.raldadex.pliq";
        public static NetworkReachability internetReachability { get; private set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        // Stand-in only: the player or a test switches the network on or off.
        public static void SetInternetReachability(NetworkReachability reachability)
        {
            internetReachability = reachability;
        }
    }
}
