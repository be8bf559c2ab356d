// Stand-in for UnityEngine.UI.CanvasScaler: sets its root canvas's scale factor from the screen size, as Unity computes it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }

        protected virtual void OnEnable() => Handle();

        protected virtual void Update() => Handle();

        private void Handle()
        {
            var canvas = GetComponent<Canvas>();
            // World-space canvases keep their factor here, while Unity sets it from
            // dynamicPixelsPerUnit.
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            // ConstantPhysicalSize uses scaleFactor here, while Unity derives that mode's factor
            // from Screen.dpi.
            var factor = uiScaleMode == ScaleMode.ScaleWithScreenSize ? ScreenSizeFactor() : scaleFactor;
            if (!Mathf.Approximately(factor, canvas.scaleFactor)) canvas.scaleFactor = factor;
        }

        private float ScreenSizeFactor()
        {
            var w = Screen.width / referenceResolution.x;
            var h = Screen.height / referenceResolution.y;
            switch (screenMatchMode)
            {
                case ScreenMatchMode.Expand: return Mathf.Min(w, h);
                case ScreenMatchMode.Shrink: return Mathf.Max(w, h);
                default:
                    var log = Mathf.Lerp(Log2(w), Log2(h), matchWidthOrHeight);
                    return Mathf.Pow(2f, log);
            }
        }

        private static float Log2(float v) => (float)System.Math.Log(v, 2);
    }
}
