using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.UI
{
    /// <summary>
    /// Darkens what lies behind the popups. Several owners can hold it at once; it stays up until
    /// the last of them lets go. Pressing it selects it, which lets panels close on a click outside
    /// them.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class Dimmer : Selectable
    {
        private const float DefaultOpacity = 0.75f;

        private readonly HashSet<object> _owners = new HashSet<object>();
        private Tween _tween;

        private CanvasGroup CanvasGroup
        {
            get { return GetComponent<CanvasGroup>(); }
        }

        public void Dim(object owner, float duration, float opacity = default)
        {
            _owners.Add(owner);
            if (!gameObject.activeSelf)
            {
                CanvasGroup.alpha = 0f;
                gameObject.SetActive(true);
            }

            _tween.Kill();
            _tween = CanvasGroup.DOFade(opacity > 0f ? opacity : DefaultOpacity, duration).SetUpdate(true);
        }

        public void Hide(object owner, float duration)
        {
            _owners.Remove(owner);
            if (_owners.Count > 0) return;

            _tween.Kill();
            _tween = CanvasGroup.DOFade(0f, duration).SetUpdate(true)
                .OnComplete(() => gameObject.SetActive(false));
        }
    }
}
