/*
 * Plays the ad bomb's Spine animations in response to the InGameAdBomb model's appear, disappear
 * and explode events. Start caches the components, hides the skeleton and subscribes the handlers,
 * so the handlers cannot run before Start. After a disappear or explode, the skeleton is hidden
 * when that animation completes.
 */
using Assets.Scripts.Game.Models.Bombs;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Game.Views.Bombs {
    [RequireComponent(typeof(InGameAdBomb))]
    public class InGameAdBombView : MonoBehaviour {
        private const float DropDuration = 0.5f;
        private const float DropOffset = 15f;

        [SpineAnimation()]
        public string IdleAnimation;
        [SpineAnimation]
        public string AppearAnimation;
        [SpineAnimation]
        public string DisappearAnimation;
        [SpineAnimation]
        public string ExplosionAnimation;
        [SpineAnimation]
        public string BottomExplosionAnimation;

        private InGameAdBomb _adBomb;
        private SkeletonAnimation _skeletonAnimation;
        private Tween _tween;

        private void Start() {
            _adBomb = GetComponent<InGameAdBomb>();
            // Passing true finds the skeleton even while it is inactive, since it is hidden until
            // the first appear.
            _skeletonAnimation = GetComponentInChildren<SkeletonAnimation>(true);
            _skeletonAnimation.gameObject.SetActive(false);
            
            // Shows the skeleton, queues the looping idle behind the appear animation, and drops
            // the skeleton from 15 units up to its local origin over 0.5 s. Any earlier drop is
            // killed first so two tweens never move it at once.
            _adBomb.OnAppear += () => {
                _skeletonAnimation.gameObject.SetActive(true);
                _skeletonAnimation.AnimationState.SetAnimation(0, AppearAnimation, false);
                _skeletonAnimation.AnimationState.AddAnimation(0, IdleAnimation, true, 0);
                _tween.Kill();
                _skeletonAnimation.transform.localPosition = Vector3.up * DropOffset;
                _tween = _skeletonAnimation.transform.DOLocalMove(Vector3.zero, DropDuration);
            };
            _adBomb.OnDisappear += () => {
                _skeletonAnimation.AnimationState.SetAnimation(0, DisappearAnimation, false).Complete += _ => {
                    _skeletonAnimation.gameObject.SetActive(false);
                };
            };
            _adBomb.OnExplode += () => {
                // A bomb whose CurrentIndex.y is 0 uses the bottom explosion variant; any other
                // row uses the normal explosion.
                _skeletonAnimation.AnimationState.SetAnimation(0, _adBomb.CurrentIndex.y == 0 ? BottomExplosionAnimation : ExplosionAnimation, false).Complete += _ => {
                    _skeletonAnimation.gameObject.SetActive(false);
                };
            };
        }

        private void OnDisable() {
            // Killing the tween without completing it leaves the skeleton wherever the drop had
            // reached.
            _tween.Kill();
        }
    }
}
