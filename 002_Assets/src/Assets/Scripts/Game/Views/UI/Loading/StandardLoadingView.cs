/*
 * Loading screen that survives scene changes and counts nested show requests. Each ShowLoading
 * makes it fully opaque and raises the count. Only the HideLoading that brings the count to zero
 * fades it out over half a second and then deactivates it.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Game.Views.UI.Loading
{
    public class StandardLoadingView : LoadingView
    {
        private const float FadeDuration = .5f;

        private int _showAmount;

        private CanvasGroup _fadeGroup;
        private Sequence _tweenSequence;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _fadeGroup = GetComponentInChildren<CanvasGroup>();
        }

        public override void ShowLoading()
        {
            // Killing a running fade-out stops its completion from deactivating the screen that is
            // being shown.
            _tweenSequence.Kill();
            gameObject.SetActive(true);
            _fadeGroup.alpha = 1;
            _showAmount++;
        }

        public override void HideLoading()
        {
            _showAmount--;

            // Example: two shows followed by one hide leave the count at 1, so the screen stays
            // visible.
            if (_showAmount > 0) return;

            _tweenSequence.Kill();
            _tweenSequence = DOTween.Sequence()
                .Append(_fadeGroup.DOFade(0, FadeDuration))
                .OnComplete(() => gameObject.SetActive(false));
        }
    }
}
