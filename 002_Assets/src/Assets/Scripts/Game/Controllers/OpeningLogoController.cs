using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using System;
using DG.Tweening;

namespace Assets.Scripts.Game.Controllers
{
    public class OpeningLogoController : MonoBehaviour
    {
        public SpriteRenderer OriginalLogo;
        [SpineAnimation]
        public string Animation;
        public Color TargetBackColor;

        public UnityEvent DoAfter;

        public SkeletonAnimation Skeleton1;
        public SkeletonAnimation Skeleton2;
        public AudioSource AudioSource;

        private void Start()
        {
            var cam = GetComponent<Camera>();

            // The first skeleton starts frozen at time scale zero and only runs once the timer
            // below fires; its completion hides it, plays the sound and starts the second
            // skeleton, whose completion invokes DoAfter.
            var entry = Skeleton1.AnimationState.SetAnimation(0, Animation, false);
            entry.Complete += trackEntry =>
            {
                AudioSource.Play();
                Skeleton1.gameObject.SetActive(false);
                Skeleton2.AnimationState.SetAnimation(0, Animation, false).Complete += (e => DoAfter.Invoke());
            };
            entry.TimeScale = 0;
            // Rescales the camera for the screen's aspect against a 9:16 portrait screen: at exactly
            // 9:16 the size is unchanged, and a wider screen gets a smaller size, so the width seen
            // stays the same.
            cam.orthographicSize = cam.orthographicSize / (16f/9f * cam.aspect);
            OriginalLogo.DOFade(0, 0.15f);

            // Дай время запуститься всем синглетонам
            Observable.Timer(TimeSpan.FromSeconds(0))
                .Subscribe(l => {
                    // Unfreezes the logo and fades the background over the same duration as the
                    // animation.
                    entry.TimeScale = 1;
                    cam.DOColor(TargetBackColor, entry.Animation.Duration);
                })
                .AddTo(gameObject);
        }
    }
}
