// Stand-in for UnityEngine.Handheld (the phone): Vibrate only counts the calls, so a run can print them.
namespace UnityEngine
{
    public static class Handheld
    {
        public static int VibrateCount { get; private set; }

        public static void Vibrate() => VibrateCount++;
    }
}
