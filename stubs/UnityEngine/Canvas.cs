// Stand-in for UnityEngine.Canvas and CanvasGroup: a root canvas drives its RectTransform to cover the screen (overlay: in pixels; camera mode: in front of its camera), as Unity does; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private float _scaleFactor = 1f;

        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }

        public float scaleFactor
        {
            get => _scaleFactor;
            set { _scaleFactor = value; Drive(); }
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        // Overlay canvases, and camera canvases without a camera, use screen pixels as world units;
        // a world-space canvas without a camera is seen through the main camera.
        internal Camera EventCamera =>
            renderMode == RenderMode.ScreenSpaceOverlay ? null
            : renderMode == RenderMode.ScreenSpaceCamera || worldCamera != null ? worldCamera
            : Camera.main;

        private void OnEnable() => Drive();

        private void LateUpdate() => Drive();

        internal void Drive()
        {
            if (gameObject == null || renderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            var rect = (RectTransform)transform;
            var size = new Vector2(Screen.width, Screen.height) / _scaleFactor;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = size;
            var cam = EventCamera;
            if (cam == null)
            {
                rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                rect.rotation = Quaternion.identity;
                rect.localScale = Vector3.one * _scaleFactor;
                return;
            }
            var worldHeight = cam.orthographic
                ? 2f * cam.orthographicSize
                : 2f * planeDistance * (float)System.Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            rect.rotation = cam.transform.rotation;
            rect.position = cam.transform.position + cam.transform.forward * planeDistance;
            rect.localScale = Vector3.one * (worldHeight / size.y);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Whether the groups above a transform (nearest first, up to one that ignores its parents) allow it.
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>().Where(g => g.enabled))
                {
                    if (!allows(group)) return false;
                    if (group.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}
