/*
 * Tutorial hint bubble animated with Spine. It is shown at a world position with either text or a
 * thumbs-up sprite, plays a show animation followed by a looping idle, and bobs up and down with
 * an endless relative DOTween yoyo. Hide stops the bob and turns the object off when the hide
 * animation completes. Start caches the SkeletonAnimation and hides the object, so Show needs
 * Start to have run first.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Views.UI.Tutorial
{
    public class TutorialTextBox : MonoBehaviour
    {
        private const float YOffset = 0.1f;
        private const float YOffsetDuration = 1f;

        [SpineAnimation]
        [SerializeField]
        private string _showAnimation;

        [SpineAnimation]
        [SerializeField]
        private string _idleAnimation;

        [SpineAnimation]
        [SerializeField]
        private string _hideAnimation;

        [SerializeField]
        private Text _text;

        [SerializeField]
        private SpriteRenderer _thumbsUp;


        private SkeletonAnimation _animation;
        private Tween _tween;


        private void Start()
        {
            _animation = GetComponentInChildren<SkeletonAnimation>();
            gameObject.SetActive(false);
        }

        public void Show(Vector2 location, string text)
        {
            _text.text = text;
            _thumbsUp.gameObject.SetActive(false);
            _text.transform.parent.gameObject.SetActive(true);
            Show(location);
        }

        public void ShowThumbsUp(Vector2 location)
        {   
            _thumbsUp.gameObject.SetActive(true);
            _text.transform.parent.gameObject.SetActive(false);
            Show(location);
        }

        private void Show(Vector2 location)
        {
            // Stops any earlier bob without completing it, so repeated Show calls don't stack
            // tweens.
            _tween.Kill(false);
            
            gameObject.SetActive(true);
            
            // text is rendered above the target
            location.y += 0.8f;

            transform.position = location;

            _animation.AnimationState.SetAnimation(0, _showAnimation, false);
            // The idle animation is queued to start with zero delay once the show animation ends,
            // and it loops.
            _animation.AnimationState.AddAnimation(0, _idleAnimation, true, 0f);
            // A relative move of 0.1 units over 1 second, yoyoing forever: the box drifts between
            // y and y+0.1 until Hide or OnDestroy kills the tween.
            _tween = transform.DOMoveY(YOffset, YOffsetDuration)
                .SetRelative()
                .SetLoops(-1, LoopType.Yoyo);

            _text.color = Color.white;
        }

        public void Hide()
        {
            _tween.Kill(false);
            // Turning the object off waits for the hide animation's Complete event. The bob is
            // already stopped, so the box stays where it was while the animation plays.
            _animation.AnimationState.SetAnimation(0, _hideAnimation, false).Complete +=
                entry => { gameObject.SetActive(false); };
        }

        private void OnDestroy()
        {
            if (_tween != null)
            {
                _tween.Kill(false);
                _tween = null;
            }

            _animation = null;
        }
    }
}
