using System;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Helpers.UI
{
    /// <summary>
    /// Horizontal pager: every child of the content is one page as wide as this view. A drag moves
    /// the content with the finger; on release it snaps to the next or previous page once the drag
    /// passed PageChangeThreshold of a page, otherwise back to the current one.
    /// </summary>
    public class HorizontalSnappingScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const float SnapDuration = 0.25f;
        private const float PageChangeThreshold = 0.15f;

        [SerializeField]
        private RectTransform _content;

        private int _position;
        private Tween _tween;

        public event Action<int> PositionChanged;

        public int Position
        {
            get { return _position; }
        }

        public int ElementAmount
        {
            get { return _content.childCount; }
        }

        private float PageWidth
        {
            get { return ((RectTransform)transform).rect.width; }
        }

        public void SetPosition(int position)
        {
            position = Mathf.Clamp(position, 0, ElementAmount - 1);
            if (_position != position)
            {
                _position = position;
                PositionChanged.SafeInvoke(_position);
            }

            Snap();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _tween.Kill();
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The pointer moves in screen pixels; the content in this view's units.
            var pos = _content.anchoredPosition;
            pos.x += eventData.delta.x / transform.lossyScale.x;
            _content.anchoredPosition = pos;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // How far the content left the current page, in pages; negative when dragged left,
            // towards the next page.
            var offset = (_content.anchoredPosition.x + _position * PageWidth) / PageWidth;
            if (offset < -PageChangeThreshold)
            {
                SetPosition(_position + 1);
            }
            else if (offset > PageChangeThreshold)
            {
                SetPosition(_position - 1);
            }
            else
            {
                Snap();
            }
        }

        private void Snap()
        {
            _tween.Kill();
            _tween = _content.DOAnchorPos(new Vector2(-_position * PageWidth, _content.anchoredPosition.y), SnapDuration)
                .SetEase(Ease.OutQuint);
        }
    }
}
