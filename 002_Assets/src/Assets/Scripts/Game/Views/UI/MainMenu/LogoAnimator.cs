/*
 * Each tap on the Button restarts the bounce from unit scale and raises the static OnClick, which
 * is shared by every logo instance.
 */
using System;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    /// <summary>
    /// The menu logo bounces when tapped and reports the tap.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class LogoAnimator : MonoBehaviour
    {
        private const float BounceScale = 1.15f;
        private const float BounceDuration = 0.1f;

        public static event Action OnClick;

        private Tween _tween;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Clicked);
        }

        private void OnDestroy()
        {
            _tween.Kill();
        }

        private void Clicked()
        {
            _tween.Kill();
            // Without this reset, a tap mid-bounce would yoyo around the enlarged scale and leave
            // the logo stuck bigger.
            transform.localScale = Vector3.one;
            // Two yoyo loops of 0.1 s: up to 1.15 and back to 1, about 0.2 s in all.
            _tween = transform.DOScale(Vector3.one * BounceScale, BounceDuration).SetLoops(2, LoopType.Yoyo);
            OnClick.SafeInvoke();
        }
    }
}
