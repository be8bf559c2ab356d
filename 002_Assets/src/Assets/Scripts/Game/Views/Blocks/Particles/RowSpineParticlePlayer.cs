/*
 * Plays a one-shot Spine animation for a destroyed row. The skeleton is first drawn at a low
 * sorting order, and after 0.09 seconds a UniRx timer raises it to a high order. When the
 * animation completes, the caller's callback runs if one was given; with no callback, the player
 * hides itself.
 */
using System;
using UniRx;
using UnityEngine;
using Spine.Unity;

namespace Assets.Scripts.Game.Views.Blocks.Particles
{
    /// <summary>
    /// Class plays a particle for a row of blocks being hit/destroyed
    /// </summary>
    public class RowSpineParticlePlayer : MonoBehaviour
    {
        private const int RowDestructionLayerOrder = -101;
        private const int SplatterLayerOrder = 100;
        private const float DestructionAnimationSortingOrderChangeDelay = 0.09f;

        [Spine.Unity.SpineAnimation]
        public string RowDestructionAnimation;

        private SkeletonAnimation _skeletonAnimation;
        private MeshRenderer _meshRenderer;

        /// <summary>
        /// Both properties look the component up lazily and cache it after the first successful
        /// lookup; the player is still inactive the first time, so inactive children count.
        /// </summary>
        private SkeletonAnimation SkeletonAnimation
            => _skeletonAnimation
               ? _skeletonAnimation
               : _skeletonAnimation = GetComponentInChildren<SkeletonAnimation>(true);

        /// <summary>
        /// Needs a SkeletonAnimation child to exist, since the renderer is looked up on it.
        /// </summary>
        private MeshRenderer MeshRenderer
            => _meshRenderer
               ? _meshRenderer
               : _meshRenderer = SkeletonAnimation.GetComponent<MeshRenderer>();

        private void SetSortingOrder(int order)
        {
            // Unity's null comparison also treats a destroyed renderer as missing.
            if(MeshRenderer != null)
            {
                MeshRenderer.sortingOrder = order;
            }
        }
        public void PlayRowDestructionAnimation(Action completeCallback = null)
        {
            SetSortingOrder(RowDestructionLayerOrder);

            PlayAnimation(RowDestructionAnimation, completeCallback);

            // AddTo disposes the timer when this GameObject is destroyed. Each call schedules its
            // own switch to the splatter order.
            Observable.Timer(TimeSpan.FromSeconds(DestructionAnimationSortingOrderChangeDelay))
                .Subscribe(l1 => SetSortingOrder(SplatterLayerOrder)).AddTo(gameObject);

        }

        private void PlayAnimation(string anim, Action completeCallback)
        {
            gameObject.SetActive(true);
            // Track 0, not looping; it replaces whatever is playing on that track.
            var entry = SkeletonAnimation.AnimationState.SetAnimation(0, anim, false);
            if (completeCallback != null)
            {
                // With a callback, this method leaves the object active after completion.
                entry.Complete += e => completeCallback();
            }
            else
            {
                entry.Complete += e => { gameObject.SetActive(false); };
            }
        }

    }
}
