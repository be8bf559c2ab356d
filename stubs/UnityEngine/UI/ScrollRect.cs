// Stand-in for UnityEngine.UI.ScrollRect: the normalized scroll positions read and move the content against the viewport, as Unity computes them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        private RectTransform View => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // Content and view extents on one axis, in the view's local space.
        private void Bounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = float.MaxValue;
            var contentMax = float.MinValue;
            foreach (var corner in corners)
            {
                var local = View.InverseTransformPoint(corner);
                var v = axis == 0 ? local.x : local.y;
                contentMin = Mathf.Min(contentMin, v);
                contentMax = Mathf.Max(contentMax, v);
            }
            contentSize = contentMax - contentMin;
            var rect = View.rect;
            viewMin = axis == 0 ? rect.xMin : rect.yMin;
            viewSize = axis == 0 ? rect.width : rect.height;
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            Bounds(axis, out var contentMin, out var contentSize, out var viewMin, out var viewSize);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Bounds(axis, out var contentMin, out var contentSize, out var viewMin, out var viewSize);
            // Nothing here pulls the content back afterwards, even for values outside 0 to 1,
            // while Unity's Clamped and Elastic movement types move it back inside the view in
            // LateUpdate.
            var offset = viewMin - value * (contentSize - viewSize) - contentMin;
            if (Mathf.Abs(offset) <= 0.01f) return;
            var localOffset = axis == 0 ? new Vector3(offset, 0f, 0f) : new Vector3(0f, offset, 0f);
            m_Content.position += View.TransformPoint(localOffset) - View.TransformPoint(Vector3.zero);
        }
    }
}
