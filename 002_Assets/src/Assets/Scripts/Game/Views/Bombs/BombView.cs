/*
 * Drives a bomb's Spine skeleton from its Bomb component's drop and explode events. A drop marks
 * the bomb active. An explosion marks it inactive, plays the explosion animation once and hides
 * the object when that animation ends. Enabling restarts the looping idle animation and disabling
 * resets the skeleton to its setup pose, so a bomb shown again after an explosion starts from
 * idle.
 */
using System.Linq.Expressions;
using Assets.Scripts.Game.Models.Bombs;
using Sirenix.OdinInspector;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using AnimationState = Spine.AnimationState;

namespace Assets.Scripts.Game.Views.Bombs
{
    public class BombView : MonoBehaviour
    {
        [SpineAnimation]
        public string IdleAnimation;
        [SpineAnimation]
        public string ExplosionAnimation;
        public UnityEvent OnEnableEvent;
        public UnityEvent OnExplodeEvent;

        public bool IsActive;
        
        private SkeletonAnimation _skeleton;
        private bool _initialized;

        protected Bomb Bomb { get; private set; }

        /// <summary>
        /// Looks up the child skeleton on first use and caches it.
        /// </summary>
        private SkeletonAnimation Skeleton => _skeleton ?? (_skeleton = GetComponentInChildren<SkeletonAnimation>());

        private void Awake()
        {
            Bomb = GetComponent<Bomb>();
            Bomb.OnExplode += OnExplode;
            Bomb.OnDrop += OnDrop;
        }
        
        /// <summary>
        /// Unity runs OnEnable before Start on the first activation, so this flag keeps the
        /// skeleton untouched until then; later enables and disables act on it.
        /// </summary>
        private void Start()
        {
            _initialized = true;
        }

        protected virtual void OnEnable()
        {
            OnEnableEvent.Invoke();
            
            if (!_initialized)
            {
                return;
            }
            
            // Animate idle after potential explosion
            Skeleton.AnimationState.SetAnimation(0, IdleAnimation, true);
        }

        protected virtual void OnDisable()
        {
            if (!_initialized)
            {
                return;
            }
            
            // Clear to setup pose
            Skeleton.ClearState();
        }

        protected virtual void OnExplode()
        {
            IsActive = false;
            // Hiding the object on completion triggers OnDisable, which clears the skeleton state.
            Skeleton.AnimationState.SetAnimation(0, ExplosionAnimation, false).Complete += entry =>
            {
                gameObject.SetActive(false);
            };
            OnExplodeEvent.Invoke();
        }

        protected virtual void OnDrop()
        {
            IsActive = true;
        }
    }
}
