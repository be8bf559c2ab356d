// Stand-in for UnityEngine.Input: touches and mouse fed by the player (SetTouches/SetMouse) before each frame.
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    // State set before a frame belongs to the frame that EngineLoop.Step runs next. When nothing
    // new is set, the state carries over: Began/Moved touches become Stationary, Ended/Canceled
    // ones disappear, and a held mouse button is no longer "down". As on a phone, the first touch
    // also drives the mouse (position and button 0).
    public static class Input
    {
        private static Touch[] _touches = new Touch[0];
        private static Vector3 _mousePosition;
        private static bool _mouseHeld, _prevMouseHeld;
        private static int _frame;


        public static int touchCount { get { Sync(); return _touches.Length; } }
        public static Touch[] touches { get { Sync(); return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int index) { Sync(); return _touches[index]; }

        public static Vector3 mousePosition { get { Sync(); return _mousePosition; } }
        public static bool GetMouseButton(int button) { Sync(); return button == 0 && _mouseHeld; }
        public static bool GetMouseButtonDown(int button) { Sync(); return button == 0 && _mouseHeld && !_prevMouseHeld; }
        public static bool GetMouseButtonUp(int button) { Sync(); return button == 0 && !_mouseHeld && _prevMouseHeld; }

        // Stand-in only: the touches of the next frame.
        public static void SetTouches(params Touch[] touches)
        {
            BeginNextFrame();
            _touches = (Touch[])touches.Clone();
            if (_touches.Length > 0)
            {
                _mousePosition = _touches[0].position;
                _mouseHeld = _touches[0].phase != TouchPhase.Ended && _touches[0].phase != TouchPhase.Canceled;
            }
            else
            {
                _mouseHeld = false;
            }
        }

        // Stand-in only: the mouse of the next frame (button 0 pressed or not).
        public static void SetMouse(Vector3 position, bool pressed)
        {
            BeginNextFrame();
            _mousePosition = position;
            _mouseHeld = pressed;
        }

        // Forgets all input once the engine was reset (the frame count went back).
        private static void ResetInput()
        {
            _touches = new Touch[0];
            _mousePosition = Vector3.zero;
            _mouseHeld = _prevMouseHeld = false;
            _frame = 0;
        }

        private static void BeginNextFrame()
        {
            var next = Time.frameCount + 1;
            if (_frame == next) return;
            Sync();
            CarryOver();
            _frame = next;
        }

        private static void Sync()
        {
            if (_frame > Time.frameCount + 1) ResetInput();
            if (_frame > Time.frameCount) return;
            if (_frame < Time.frameCount) CarryOver();
            _frame = Time.frameCount;
        }

        // The state of a later frame in which nothing new was set.
        private static void CarryOver()
        {
            _touches = _touches
                .Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; return t; })
                .ToArray();
            _prevMouseHeld = _mouseHeld;
        }
    }
}
