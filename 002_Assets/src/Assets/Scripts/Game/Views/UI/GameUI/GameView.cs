/*
 * Keeps the in-game HUD text in step with reactive GameData fields. It subscribes to level, mode,
 * classic score and previous high score, and each subscription ends with the GameObject through
 * AddTo. Start fills the fields once and starts the main-menu ambient track.
 */
using System;
using System.Globalization;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using TMPro;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class GameView : MonoBehaviour
    {
        public TextMeshProUGUI ScoreText;
        public Text HighScoreText;
        public TextMeshProUGUI StarText;
        public GameObject PauseButton;

        private AudioManager _audioManager;
        private GameData _gameData;
        private UserDataManager _userDataManager;

        [Inject]
        public void Initialize(GameData gameData, LevelManager levelManager, AudioManager audioManager, UserDataManager userDataManager)
        {
            _gameData = gameData;
            _audioManager = audioManager;
            // Level 0 marks a new run, so the high score is refreshed then.
            _gameData.LevelNo.Subscribe(level =>
                {
                    if (level == 0)
                    {
                        RefreshHighScores();
                    }
                })
                .AddTo(gameObject);

            _gameData.GameMode.Subscribe( mode =>
            {
                RefreshHighScores();
                RefreshScores();
                RefreshPauseVisibility();
            })
                .AddTo(gameObject);

            // A classic score back at 0 marks a reset, which refreshes the high-score text.
            _gameData.ClassicScore.Subscribe(score =>
            {
                if (score == 0)
                {
                    RefreshHighScores(); 
                }
            })
                .AddTo(gameObject);

            _gameData.PreviousHighScore.Subscribe(l => RefreshHighScores()).AddTo(gameObject);
            _userDataManager = userDataManager;
        }

        void Start()
        {
            RefreshScores();
            RefreshHighScores();
            RefreshPauseVisibility();
            
            // Classic and LoadLast scores are written only here. RefreshScores covers only Speed
            // and Tutorial.
            if( _gameData.GameMode.Value == GameMode.Classic || _gameData.GameMode.Value == GameMode.LoadLast)
                ScoreText.text = _gameData.ClassicScore.Value.ToString("n0", CultureInfo.InvariantCulture);
            
            StarText.text = _gameData.StarCount.Value.ToString("n0", CultureInfo.InvariantCulture);
            // Rebuilds the star row's layout so it fits the new star count in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)StarText.transform.parent);
            _audioManager.PlayAmbient(new AudioClipTypeVolumePair(AudioClipType.MainMenu, 1, false));
        }

        private void RefreshPauseVisibility()
        {
            PauseButton.SetActive(!(_gameData.GameMode.Value == GameMode.Tutorial));
        }

        private void RefreshScores()
        {
            switch (_gameData.GameMode.Value)
            {
                case GameMode.Speed:
                    // Speed mode shows the level number, without digit grouping.
                    ScoreText.text = _gameData.LevelNo.Value.ToString();
                    break;
                case GameMode.Tutorial:
                    ScoreText.text = 0.ToString();
                    HighScoreText.text = 0.ToString();
                    break;
            }
        }

        private void RefreshHighScores()
        {
            switch (_gameData.GameMode.Value)
            {
                case GameMode.Classic:
                case GameMode.LoadLast:
                    // Shows the best score from before this game, not a best that changes during
                    // it. Without an invariant culture, "n0" follows the device culture's digit
                    // grouping.
                    HighScoreText.text = _gameData.PreviousHighScore.Value.ToString("n0");
                    break;
                case GameMode.Speed:
                    // Speed mode's best is the highest speed level reached.
                    HighScoreText.text = _gameData.MaxAchievedSpeedLevel.Value.ToString();
                    break;
            }
        }
    }
}
