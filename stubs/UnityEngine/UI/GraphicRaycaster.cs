// Stand-in for UnityEngine.UI.GraphicRaycaster: finds the raycast-target graphics of its canvas under a screen point, topmost (last drawn) first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas Canvas => GetComponent<Canvas>();

        public override int sortOrderPriority =>
            Canvas != null && Canvas.renderMode == RenderMode.ScreenSpaceOverlay ? Canvas.sortingOrder : int.MinValue;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = Canvas;
            if (canvas == null) return;
            canvas.Drive();
            var cam = canvas.EventCamera;
            var position = eventData.position;

            // Draw order of the graphics that belong to this canvas (not to a nested one).
            var graphics = canvas.GetComponentsInChildren<Graphic>().Where(g => g.canvas == canvas).ToList();
            var hits = new List<(Graphic graphic, int depth, float distance)>();
            // Depth here is the index in hierarchy order, while Unity uses each graphic's draw
            // depth from its canvas renderer.
            for (var depth = 0; depth < graphics.Count; depth++)
            {
                var g = graphics[depth];
                if (!g.raycastTarget || !g.isActiveAndEnabled || !Contains(g.rectTransform, position, cam)) continue;
                var distance = cam == null ? 0f : Vector3.Dot(cam.transform.forward, g.transform.position - cam.transform.position);
                if (distance < 0f || !g.Raycast(position, cam)) continue;
                hits.Add((g, depth, distance));
            }

            // Only these fields are filled, while Unity also sets worldPosition, worldNormal and
            // sortingLayer on each result.
            foreach (var hit in hits.OrderByDescending(h => h.depth))
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.graphic.gameObject,
                    module = this,
                    distance = hit.distance,
                    index = resultAppendList.Count,
                    depth = hit.depth,
                    sortingOrder = canvas.sortingOrder
                });
        }

        // Whether the rectangle, seen on screen, contains the point (works for rotated rectangles too).
        private static bool Contains(RectTransform rect, Vector2 point, Camera cam)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            var screen = corners.Select(c => cam == null ? (Vector2)c : (Vector2)cam.WorldToScreenPoint(c)).ToArray();
            bool? side = null;
            for (var i = 0; i < 4; i++)
            {
                var a = screen[i];
                var b = screen[(i + 1) % 4];
                var cross = (b.x - a.x) * (point.y - a.y) - (b.y - a.y) * (point.x - a.x);
                if (Mathf.Approximately(cross, 0f)) continue;
                if (side == null) side = cross > 0f;
                else if (side != cross > 0f) return false;
            }
            return side != null;
        }
    }
}
