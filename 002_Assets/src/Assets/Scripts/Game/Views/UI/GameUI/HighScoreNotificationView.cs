/*
 * Slides a high-score banner down once per game when the best score for the current difficulty is
 * replaced. _appearedThisGame is the gate: Show sets it, and ResetShownThisGame recomputes it on
 * start, on game reset and when the previous high score changes. A timer slides the banner back up
 * three seconds after it starts dropping.
 */
using System;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class HighScoreNotificationView : MonoBehaviour
    {
        private const float DropDuration = 1.0f;
        private const float TotalStayDuration = 3.0f;
        
        private GameData _gameData;
        private bool _appearedThisGame;
        private RectTransform _body;
        private float _slideOffset;
        private Tween _slideTween;
        private IDisposable _disposable;
        private AudioManager _audioManager;

        [Inject]
        public void Initialize(GameData gameData, AudioManager audioManager)
        {
            _gameData = gameData;
            _audioManager = audioManager;
            _body = (RectTransform) transform.GetChild(0);
            _slideOffset = _body.sizeDelta.y;
            // The banner starts above its resting place, offset by its own height, and hidden.
            _body.anchoredPosition = new Vector2(_body.anchoredPosition.x, _slideOffset);
            _body.gameObject.SetActive(false);

            _gameData.ClassicHighScores.ObserveReplace()
                .Subscribe( ev =>
                {
                    // Only replacements for the current difficulty count, and only the first one
                    // in a game.
                    if (ev.Key == _gameData.Difficulty && !_appearedThisGame)
                    {
                        Show();
                    }
                }).AddTo(gameObject);

            // OnGameReset is a plain event rather than an AddTo subscription, so OnDestroy removes
            // it by hand.
            _gameData.OnGameReset += ResetShownThisGame;
            _gameData.PreviousHighScore.Subscribe(l =>
            {
                ResetShownThisGame();
            }).AddTo(gameObject);
        }

        private void Start()
        {
            ResetShownThisGame();
        }

        private void OnDestroy()
        {
            _disposable.SafeDispose();
            _gameData.OnGameReset -= ResetShownThisGame;
        }

        private void ResetShownThisGame()
        {
            long currentHighScore = _gameData.PreviousHighScore.Value;
            // Counts as already shown when there is no previous best, or when the score already
            // reaches it. With a previous best of 1000 and a score of 0 the flag is false, so the
            // banner can show; with a previous best of 0 the first game never shows it.
            _appearedThisGame = currentHighScore == 0 || _gameData.ClassicScore.Value >= currentHighScore;
        }

        private void Show()
        {
            _appearedThisGame = true;
            _audioManager.Play(AudioClipType.HighScore, 1f);
            // Killing the slide and the timer lets a repeated Show restart cleanly.
            _slideTween.Kill();
            _disposable.SafeDispose();

            _body.gameObject.SetActive(true);
            _slideTween = _body
                .DOAnchorPosY(0, DropDuration)
                .SetEase(Ease.OutElastic);

            // The 3 s count starts with the 1 s drop, so the banner rests for about 2 s before
            // Hide begins.
            _disposable = Observable.Timer(TimeSpan.FromSeconds(TotalStayDuration)).Subscribe(l =>
            {
                Hide();
            });
        }

        private void Hide()
        {
            _slideTween.Kill();

            _slideTween = _body
                .DOAnchorPosY(_slideOffset, DropDuration)
                .SetEase(Ease.OutElastic)
                .OnComplete(() => _body.gameObject.SetActive(false));
            
            _disposable.SafeDispose();
        }
    }
    
}
