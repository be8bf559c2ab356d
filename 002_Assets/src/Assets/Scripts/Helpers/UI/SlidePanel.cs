/*
 * Slides a UI panel between a closed position and one offset by TargetOffset, either through
 * Toggle or by dragging through a separate Draggable component. While dragging, the panel follows
 * the pointer along one axis. On release it snaps back or flips state depending on how far it
 * moved. Every change of State or Dragging restarts the slide tween through RefreshTween.
 */
using System;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Helpers.UI
{
    public class SlidePanel : MonoBehaviour
    {
        public bool Vertical;
        public Vector2 TargetOffset;
        public float Stretch;
        public float ToggleThreshold = 0.25f;
        public Draggable Draggable;
        public GameObject ContentGameObject;
        private Vector2 _startPos;
        private bool _dragging;
        private Tween _tween;
        private bool _state;
        private float _canvasScale;

        private RectTransform RectTransform
        {
            get { return (RectTransform)transform; }
        }

        private void Awake()
        {
            // Converts screen pixels to canvas units; a canvas 1920 units tall on a 960-pixel
            // screen gives 2.
            _canvasScale = ((RectTransform)GetComponentInParent<Canvas>().transform).sizeDelta.y / Screen.height;
            _startPos = RectTransform.anchoredPosition;
            Draggable.OnBeginDragEvent += OnBeginDrag;
            Draggable.OnDragEvent += OnDrag;
            Draggable.OnEndDragEvent += OnEndDrag;

            RefreshTween();
        }

        public bool State
        {
            get { return _state; }
            set
            {
                if (_state == value) return;

                _state = value;
                OnStateChange.SafeInvoke(value);

                RefreshTween();
            }
        }

        public bool Dragging
        {
            get { return _dragging; }
            private set
            {
                if (_dragging == value) return;

                _dragging = value;
                RefreshTween();
            }
        }

        public event Action<bool> OnStateChange;

        public void Toggle()
        {
            if (Dragging) return;

            State = !State;
        }

        private void OnBeginDrag(PointerEventData eventData)
        {
            Dragging = true;
            if (ContentGameObject) ContentGameObject.SetActive(true);
        }

        private void OnDrag(PointerEventData eventData)
        {
            var pos = RectTransform.anchoredPosition;

            if (Vertical)
            {
                pos.y += eventData.delta.y * _canvasScale;
                // Movement is limited to the span between closed and open, plus Stretch past
                // either end; with start y 0, offset 400 and Stretch 50 that is [-50, 450].
                pos.y = Mathf.Clamp(pos.y, Mathf.Min(_startPos.y, _startPos.y + TargetOffset.y) - Stretch,
                    Mathf.Max(_startPos.y, _startPos.y + TargetOffset.y) + Stretch);
            }
            else
            {
                pos.x += eventData.delta.x * _canvasScale;
                pos.x = Mathf.Clamp(pos.x, Mathf.Min(_startPos.x, _startPos.x + TargetOffset.x) - Stretch,
                    Mathf.Max(_startPos.x, _startPos.x + TargetOffset.x) + Stretch);
            }

            RectTransform.anchoredPosition = pos;
        }

        private void OnEndDrag(PointerEventData eventData)
        {
            // Dragging is cleared first so Toggle below is not blocked by its own Dragging check.
            Dragging = false;

            var pos = _startPos + (State ? TargetOffset : Vector2.zero);
            var dist = Vector2.Distance(RectTransform.anchoredPosition, pos);
            var totalDist = TargetOffset.magnitude;
            // Distance is measured from the rest position of the current state as a fraction of
            // the full slide; with offset length 400, a 150-unit drag gives 0.375, which exceeds
            // the default 0.25 and flips the state.
            if (dist / totalDist > ToggleThreshold) Toggle();
        }

        private void RefreshTween()
        {
            // Content is shown as soon as the panel opens and hidden only once the closing tween
            // completes, so it stays visible during the slide.
            if (ContentGameObject && State) ContentGameObject.SetActive(true);

            _tween.Kill();
            if (!Dragging && RectTransform != null)
                _tween = RectTransform.DOAnchorPos(_startPos + (State ? TargetOffset : Vector2.zero), 1f)
                    .SetEase(Ease.OutExpo, 0.1f, 0.65f)
                    .OnComplete(() =>
                    {
                        if (ContentGameObject && !State) ContentGameObject.SetActive(false);
                    });
        }
    }
}
