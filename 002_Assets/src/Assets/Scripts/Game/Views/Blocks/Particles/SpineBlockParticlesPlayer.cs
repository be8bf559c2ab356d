/*
 * Plays one randomly chosen Spine particle animation at a time, tinted with the colour last passed
 * to SetColor. A stationary play sets the z rotation to 0, while a directional play turns the
 * player to a given angle first. The object hides itself in Awake and is shown for each play. When
 * an animation completes, the object hides only if that animation is still current on track 0, so
 * a newer play that replaced it stays visible.
 */
using Assets.Scripts.Helpers.Utility;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Game.Views.Blocks.Particles
{
    /// <summary>
    /// This Class plays single particles within a spine particle player
    /// </summary>
    [RequireComponent(typeof(SkeletonAnimation))]
    public class SpineBlockParticlesPlayer : MonoBehaviour
    {
        [Spine.Unity.SpineAnimation]
        public string[] StationaryAnimations;
        [Spine.Unity.SpineAnimation]
        public string[] DirectionalAnimations;

        private SkeletonAnimation _skeletonAnimation;
        /// <summary>
        /// White until SetColor is called. A new colour applies from the next play, not to one
        /// already running.
        /// </summary>
        private Color _currentColor;

        private void Awake()
        {
            // RequireComponent ensures this component exists on the same object.
            _skeletonAnimation = GetComponent<SkeletonAnimation>();

            // Start hidden until a particle is played
            gameObject.SetActive(false);
            _currentColor = Color.white;

        }

        public void PlayStationary()
        {
            // Without a skeleton reference, nothing is shown or played.
            if (_skeletonAnimation == null)
            {
                return;
            }

            _skeletonAnimation.Skeleton.SetColor(_currentColor);

            gameObject.SetActive(true);
            Rotate(0);

            // Picks one name at random from the inspector-set list.
            var anim = PliqUtils.RandomElement(StationaryAnimations);
            _skeletonAnimation.AnimationState.SetAnimation(0, anim, false).Complete +=
                entry =>
                {
                    // Completions of entries already replaced by a newer SetAnimation call are
                    // ignored, so they don't hide the newer particle.
                    if (_skeletonAnimation != null && _skeletonAnimation.AnimationState.GetCurrent(0) == entry)
                    {
                        gameObject.SetActive(false);
                    }
                };
        }

        public void PlayDirectional(float rotation)
        {
            if (_skeletonAnimation == null)
            {
                return;
            }

            _skeletonAnimation.Skeleton.SetColor(_currentColor);

            gameObject.SetActive(true);
            // The angle is in degrees around the local z axis.
            Rotate(rotation);

            var anim = PliqUtils.RandomElement(DirectionalAnimations);
            _skeletonAnimation.AnimationState.SetAnimation(0, anim, false).Complete +=
                entry =>
                {
                    if (_skeletonAnimation != null && _skeletonAnimation.AnimationState.GetCurrent(0) == entry)
                    {
                        gameObject.SetActive(false);
                    }
                };
        }

        public void SetColor(Color color)
        {
            _currentColor = color;
        }

        private void Rotate(float rotation)
        {
            // Only z changes; the x and y Euler angles are kept.
            var local = transform.localEulerAngles;
            local.z = rotation;
            transform.localEulerAngles = local;
        }
    }
}
