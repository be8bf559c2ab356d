/*
 * An animated on/off switch: changing State moves the knob image to the on or off position with a
 * short tween, swaps its sprite and then raises OnToggle.
 */
using System;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.UI
{
    public class VisualToggle : MonoBehaviour
    {
        private const float ToggleAnimDuration = 0.25f;
        [SerializeField]
        private Image _knob;
        [SerializeField]
        private Vector2 _onPosition;
        [SerializeField]
        private Vector2 _offPosition;
        [SerializeField]
        private Sprite _onSprite;
        [SerializeField]
        private Sprite _offSprite;
        private bool _state;
        private Tween _tween;

        public event Action<bool> OnToggle;

        private void Start()
        {
            RefreshTween();
        }

        public bool State
        {
            get { return _state; }
            set
            {
                // Setting the same value returns early, so OnToggle fires only on real changes and
                // after the knob tween has started.
                if (State == value) return;
                _state = value;
                RefreshTween();
                OnToggle.SafeInvoke(State);
            }
        }

        public void Toggle()
        {
            State = !State;
        }

        private void RefreshTween()
        {
            _tween.Kill();
            _knob.sprite = State ? _onSprite : _offSprite;
            // SetUpdate(true) runs the tween on unscaled time, so the knob still moves while
            // Time.timeScale is 0.
            _tween = _knob.rectTransform.DOAnchorPos(State ? _onPosition : _offPosition, ToggleAnimDuration)
                .SetUpdate(true);
            _knob.sprite = State ? _onSprite : _offSprite;
        }
    }
}
