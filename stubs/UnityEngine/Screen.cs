// Stand-in for UnityEngine.Screen: a phone screen of fixed size (1080x1920 portrait unless the player sets another).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; set; } = 480f;

        // The area not covered by a notch: the whole screen unless the player sets one.
        public static Rect safeArea
        {
            get => _safeArea ?? new Rect(0, 0, width, height);
            set => _safeArea = value;
        }

        private static Rect? _safeArea;
    }
}
