/*
 * Adds a vertical slide to Popup's fade. Init records the resting y, Show starts the popup one
 * full height below it and eases it up, and Hide eases it back down. Through FadeOutDelay, the
 * base fade out waits SlideDuration for the slide to finish.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Helpers.UI
{
    /// <summary>
    /// Popup that slides up from below its resting spot when shown and back down when hidden; the
    /// fade out waits for the slide.
    /// </summary>
    public class BottomPopup : Popup
    {
        private const float SlideDuration = 0.35f;

        private float _restingY;
        private Tween _slideTween;

        private RectTransform RectTransform
        {
            get { return (RectTransform)transform; }
        }

        private float HiddenY
        {
            // One rect height below resting: for example, resting y 0 and height 400 give -400,
            // just clear of its own footprint.
            get { return _restingY - RectTransform.rect.height; }
        }

        protected override float FadeOutDelay
        {
            get { return SlideDuration; }
        }

        protected override void Init()
        {
            base.Init();
            // Read only once, at injection, so the popup must already be at its resting spot then;
            // a later move is not picked up.
            _restingY = RectTransform.anchoredPosition.y;
        }

        public override void Show()
        {
            base.Show();

            _slideTween.Kill();
            RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, HiddenY);
            _slideTween = RectTransform.DOAnchorPosY(_restingY, SlideDuration).SetEase(Ease.OutQuint).SetUpdate(true);
        }

        public override void Hide()
        {
            base.Hide();

            _slideTween.Kill();
            _slideTween = RectTransform.DOAnchorPosY(HiddenY, SlideDuration).SetEase(Ease.InOutSine).SetUpdate(true);
        }
    }
}
