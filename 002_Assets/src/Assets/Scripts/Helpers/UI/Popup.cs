using System;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Helpers.UI
{
    /// <summary>
    /// Base of the popups: Show dims the screen and fades the popup in, Hide fades it out and
    /// raises OnCloseComplete once it is off. The fades run on unscaled time, so they work while the
    /// game is paused.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class Popup : MonoBehaviour
    {
        private const float DefaultFadeDuration = 0.25f;

        private CanvasGroup _canvasGroup;
        private Tween _fadeTween;

        public event Action OnCloseComplete;

        protected Dimmer DimmerView { get; private set; }

        protected virtual float FadeInDuration
        {
            get { return DefaultFadeDuration; }
        }

        protected virtual float FadeOutDuration
        {
            get { return DefaultFadeDuration; }
        }

        protected virtual float FadeOutDelay
        {
            get { return 0f; }
        }

        [Inject]
        private void InitializePopup(Dimmer dimmer)
        {
            DimmerView = dimmer;
            _canvasGroup = GetComponent<CanvasGroup>();
            Init();
        }

        /// <summary>
        /// Runs once, right after the popup gets its dimmer and before anything can show it.
        /// </summary>
        protected virtual void Init()
        {
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            DimmerView.Dim(this, FadeInDuration);

            _fadeTween.Kill();
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = true;
            _fadeTween = _canvasGroup.DOFade(1f, FadeInDuration).SetUpdate(true);
        }

        public virtual void Hide()
        {
            DimmerView.Hide(this, FadeOutDuration);

            // The buttons stop reacting at once, so a second click cannot close the popup twice.
            _fadeTween.Kill();
            _canvasGroup.interactable = false;
            _fadeTween = _canvasGroup.DOFade(0f, FadeOutDuration).SetDelay(FadeOutDelay).SetUpdate(true)
                .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                    OnCloseComplete.SafeInvoke();
                });
        }
    }
}
