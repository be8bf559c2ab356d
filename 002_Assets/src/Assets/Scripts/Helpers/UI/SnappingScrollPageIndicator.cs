/*
 * Shows one dot per page of a HorizontalSnappingScroll. It tweens the current page's dot to full
 * size and an active color, while the others shrink to half size in InactiveColor.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.UI
{
    public class SnappingScrollPageIndicator : MonoBehaviour
    {
        private const float InactiveScale = 0.5f;
        private const float TransitionDuration = 0.25f;
        public Color[] ActiveColors;
        public Color InactiveColor;
        public HorizontalSnappingScroll SnappingScroll;
        public Image ElementPrefab;
        private Image[] _elements;
        private Sequence _sequence;

        private void Start()
        {
            // The dots are built one frame after Start, and AddTo ties the subscription to this
            // GameObject so it is disposed if the object is destroyed first.
            Observable.NextFrame().Subscribe(unit =>
            {
                _elements = new Image[SnappingScroll.ElementAmount];
                for (var i = 0; i < _elements.Length; i++)
                {
                    var img = Instantiate(ElementPrefab, transform, false);
                    img.color = InactiveColor;
                    img.gameObject.SetActive(true);
                    _elements[i] = img;
                }

                SnappingScroll.PositionChanged += RefreshSequence;
                RefreshSequence(SnappingScroll.Position);

                LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
            }).AddTo(gameObject);
        }

        private void OnDestroy()
        {
            SnappingScroll.PositionChanged -= RefreshSequence;
        }

        private void RefreshSequence(int index)
        {
            // The running sequence is killed so quick page changes don't leave old tweens running
            // alongside the new ones.
            _sequence.Kill();
            _sequence = DOTween.Sequence();

            for (var i = 0; i < _elements.Length; i++)
            {
                var isActive = i == index;
                var element = _elements[i];

                // Active colors cycle by page index; with three colors, page 4 gets
                // ActiveColors[1].
                _sequence.Join(
                    element.DOColor(isActive ? ActiveColors[index % ActiveColors.Length] : InactiveColor,
                        TransitionDuration));
                _sequence.Join(element.transform.DOScale((isActive ? 1f : InactiveScale) * Vector3.one,
                    TransitionDuration));
            }
        }
    }
}
