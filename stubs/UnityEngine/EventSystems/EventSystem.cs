// Stand-in for UnityEngine.EventSystems.EventSystem with the standalone/touch input module built in:
// each frame it raycasts the touches (or the mouse) against the UI and sends pointer enter/exit,
// down (selecting a Selectable, deselecting on anything else), up, click and drag events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    [DefaultExecutionOrder(-1000)]
    public class EventSystem : UIBehaviour
    {
        private const int MouseId = -1;
        private static readonly List<EventSystem> Systems = new List<EventSystem>();

        private readonly Dictionary<int, PointerEventData> _pointers = new Dictionary<int, PointerEventData>();
        private GameObject _selected;
        private int _processedFrame = -1;

        public static EventSystem current
        {
            get
            {
                Systems.RemoveAll(s => s == null);
                return Systems.Count > 0 ? Systems[0] : null;
            }
        }

        public int pixelDragThreshold { get; set; } = 10;

        // Input of this frame is handled before anyone reads the selection (EventSystem runs
        // first in Unity's default script execution order).
        public GameObject currentSelectedGameObject
        {
            get
            {
                Process();
                return _selected;
            }
        }

        /// <summary>
        /// Only stores the object: the pointer data is ignored and no select or deselect events are
        /// sent, unlike Unity, which calls ISelectHandler and IDeselectHandler.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => _selected = selected;

        // Topmost first: overlay canvases by sorting order, then camera canvases, then draw order.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster.All.RemoveAll(r => r == null);
            foreach (var raycaster in BaseRaycaster.All.ToList())
                if (raycaster.isActiveAndEnabled)
                    raycaster.Raycast(eventData, raycastResults);
            raycastResults.Sort(Compare);
        }

        private static int Compare(RaycastResult a, RaycastResult b)
        {
            // A simpler order than Unity's raycast comparer, which also weighs sorting layers and
            // render order.
            if (a.module != b.module && a.module.sortOrderPriority != b.module.sortOrderPriority)
                return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.module == b.module && a.depth != b.depth) return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }

        protected virtual void OnEnable()
        {
            if (!Systems.Contains(this)) Systems.Add(this);
        }

        protected virtual void OnDisable() => Systems.Remove(this);

        private void Update() => Process();

        private void Process()
        {
            if (_processedFrame == Time.frameCount || current != this) return;
            _processedFrame = Time.frameCount;
            if (_selected != null && !_selected.activeInHierarchy) _selected = null;

            if (Input.touchCount > 0)
            {
                foreach (var touch in Input.touches)
                {
                    var released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                    ProcessPointer(touch.fingerId, touch.position, touch.phase == TouchPhase.Began, released);
                    if (released) _pointers.Remove(touch.fingerId);
                }
            }
            else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)
                     || !_pointers.TryGetValue(MouseId, out var mouse) || mouse.position != (Vector2)Input.mousePosition)
            {
                // A resting, unpressed mouse is not raycast again.
                ProcessPointer(MouseId, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            }
        }

        private void ProcessPointer(int id, Vector2 position, bool pressed, bool released)
        {
            if (!_pointers.TryGetValue(id, out var e))
                _pointers[id] = e = new PointerEventData(this) { position = position };
            e.delta = position - e.position;
            e.position = position;

            var hits = new List<RaycastResult>();
            RaycastAll(e, hits);
            e.pointerCurrentRaycast = hits.FirstOrDefault();
            var over = e.pointerCurrentRaycast.gameObject;
            EnterAndExit(e, over);

            if (pressed)
            {
                e.eligibleForClick = true;
                e.delta = Vector2.zero;
                e.dragging = false;
                e.pressPosition = position;

                var selectable = Handler<Selectable>(over);
                if (selectable != _selected) SetSelectedGameObject(null, e);

                e.pointerPress = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(e)) ?? Handler<IPointerClickHandler>(over);
                // No initialize-potential-drag event is sent on press, as Unity sends one.
                e.pointerDrag = Handler<IDragHandler>(over);
            }

            // Release sends up, click and end-drag only; Unity also sends a drop event to the
            // object under the pointer, which this stub never does.
            if (released)
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                if (e.pointerPress != null && e.pointerPress == Handler<IPointerClickHandler>(over) && e.eligibleForClick)
                    Execute<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
                if (e.pointerDrag != null && e.dragging)
                    Execute<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
                e.eligibleForClick = false;
                e.pointerPress = null;
                e.pointerDrag = null;
                e.dragging = false;
                if (id != MouseId) EnterAndExit(e, null);
            }
            else if (e.pointerDrag != null && !pressed)
            {
                if (!e.dragging && (e.pressPosition - e.position).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold)
                {
                    Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                    e.dragging = true;
                }
                if (e.dragging && e.IsPointerMoving())
                {
                    if (e.pointerPress != e.pointerDrag)
                    {
                        Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                        e.eligibleForClick = false;
                        e.pointerPress = null;
                    }
                    Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
                }
            }
        }

        // Exit from the old object up to the first ancestor shared with the new one, then enter.
        private static void EnterAndExit(PointerEventData e, GameObject over)
        {
            if (e.pointerEnter == over) return;
            var common = e.pointerEnter != null && over != null
                ? over.transform.GetComponentsInParent<Transform>(true).FirstOrDefault(t => e.pointerEnter.transform.IsChildOf(t))
                : null;
            for (var t = e.pointerEnter != null ? e.pointerEnter.transform : null; t != null && t != common; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(e));
            e.pointerEnter = over;
            for (var t = over != null ? over.transform : null; t != null && t != common; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(e));
        }

        private static IEnumerable<T> Handlers<T>(GameObject go) =>
            go == null ? Enumerable.Empty<T>() : go.GetComponents<Component>()
                .Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();

        private static GameObject Execute<T>(GameObject go, Action<T> call)
        {
            var handlers = Handlers<T>(go).ToList();
            foreach (var h in handlers) call(h);
            return handlers.Count > 0 ? go : null;
        }

        // The object itself or its nearest ancestor that handles T.
        private static GameObject Handler<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
        {
            var target = Handler<T>(go);
            return target != null ? Execute(target, call) : null;
        }
    }
}
