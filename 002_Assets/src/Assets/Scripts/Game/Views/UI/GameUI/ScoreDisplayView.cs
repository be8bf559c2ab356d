/*
 * Shows the classic-mode score as a TextMeshPro label. CurrentScore holds the displayed value,
 * which can lag behind GameData.ClassicScore while callers count it up with AddScore. The label
 * snaps to the model score when the mode becomes Classic, at Start, and on game reset.
 * AddScoreWithColorAndPop adds a short scale and colour pop on top of the count.
 */
using Assets.Scripts.Game.Models.Data;
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class ScoreDisplayView : MonoBehaviour
    {
        /// <summary>
        /// World-space centre of the label's rect, usable as a target for effects aimed at the
        /// score.
        /// </summary>
        public Vector3 Center => transform.TransformPoint(((RectTransform) transform).rect.center);
        private float CurrentScore
        {
            get => _currentScore;
            set
            {
                // Skips text formatting and the layout rebuild when the value has not really
                // changed.
                if(Mathf.Approximately(_currentScore, value))
                    return;

                _currentScore = value;
                // Rounded and shown with group separators for the current culture, e.g. 1234.6
                // shows as "1,235" in English.
                _text.text = Mathf.RoundToInt(_currentScore).ToString("n0");
                // Recomputes the layout at once, so the rect matches the new text width in this
                // same frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
            }
        }

        private const float PopScale = 1.2f;
        private const float PopRevertDuration = 1f;

        private TextMeshProUGUI _text;
        private GameData _gameData;

        private float _currentScore;
        private Color _defaultTextColor;

        private Tween _tween;


        [Inject]
        public void Initialize(GameData gameData)
        {
            _text = GetComponent<TextMeshProUGUI>();
            _gameData = gameData;
            _defaultTextColor = _text.color;

            // Subscription lives as long as this GameObject; the reset handler is removed by hand
            // in OnDestroy.
            _gameData.GameMode.Subscribe(mode =>
            {
                if (mode == GameMode.Classic)
                {
                    CurrentScore = _gameData.ClassicScore.Value;
                }
            }).AddTo(gameObject);

            _gameData.OnGameReset += OnGameReset;
        }

        private void Start()
        {
            if (_gameData.GameMode.Value == GameMode.Classic)
            {
                CurrentScore = _gameData.ClassicScore.Value;
            }
        }

        private void OnDestroy()
        {
            if (_tween != null)
            {
                _tween.Kill();
                _tween = null;
            }
            _gameData.OnGameReset -= OnGameReset;
        }

        public void AddScore(float add)
        {
            var newScore = CurrentScore + add;
            // Never counts past the model score: shown 90, add 20, model 100 ends at 100.
            if (newScore > _gameData.ClassicScore.Value)
            {
                CurrentScore = _gameData.ClassicScore.Value;
                return;
            }

            CurrentScore = newScore;
        }

        public void AddScoreWithColorAndPop(float add, Color color)
        {
            AddScore(add);

            // Stops any running pop first, so repeated calls restart from PopScale instead of
            // stacking.
            _tween.Kill();
            transform.localScale = Vector3.one * PopScale;
            _text.color = color;
            // Scale and colour return together over one second on unscaled time, so the pop also
            // finishes while the game is paused.
            _tween = DOTween.Sequence().Append(transform.DOScale(Vector3.one, PopRevertDuration))
                .Join(_text.DOColor(_defaultTextColor, PopRevertDuration))
                .SetUpdate(true);
        }

        private void OnGameReset()
        {
            CurrentScore = _gameData.ClassicScore.Value;
        }
    }
}
