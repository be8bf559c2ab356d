// Stand-in for UnityEngine.Handheld (the phone): Vibrate only records the call in Calls, so a run can print it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Handheld
    {
        public static readonly List<string> Calls = new List<string>();

        public static void Vibrate() => Calls.Add("Vibrate");
    }
}
