/*
 * Detects a swipe during a drag on this UI element and fires the UnityEvent for its direction, at
 * most once per drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Assets.Scripts.Helpers.UI
{
    public class SwipeDetector : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        private const float NormalizedDeltaThreshold = 0.1f;
        public UnityEvent OnSwipeUp;
        public UnityEvent OnSwipeDown;
        public UnityEvent OnSwipeLeft;
        public UnityEvent OnSwipeRight;
        private Vector2? _swipeBeginPoint;
        private Camera _camera;

        private void Awake()
        {
            _camera = Camera.main;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _swipeBeginPoint = eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_swipeBeginPoint.HasValue) return;

            // The offset from the drag start is passed through the camera's ScreenToViewportPoint
            // and compared with 0.1 on each axis; horizontal is tested before vertical, so a
            // diagonal swipe counts as left or right.
            var result = _camera.ScreenToViewportPoint(eventData.position - _swipeBeginPoint.Value);

            if (result.x > NormalizedDeltaThreshold)
                OnSwipeRight.Invoke();
            else if (result.x < -NormalizedDeltaThreshold)
                OnSwipeLeft.Invoke();
            else if (result.y > NormalizedDeltaThreshold)
                OnSwipeUp.Invoke();
            else if (result.y < -NormalizedDeltaThreshold)
                OnSwipeDown.Invoke();
            else
                return;

            // Clearing the start point makes later OnDrag calls of the same drag return early.
            _swipeBeginPoint = null;
        }
    }
}
