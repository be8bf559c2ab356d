/*
 * Runs the in-game menu flow. When a level fails, it either offers a rewarded-ad continue or ends
 * the game. It turns the ad popup's close and completion into a game over or into a bomb drop
 * followed by level completion. It also handles the return-to-menu, restart and drop buttons. The
 * level manager, game controller and ad manager are injected, and their events are subscribed in
 * Initialize. A game-over restart may first show an interstitial ad; in that case the music reset
 * and the restart run from the ad's result callback instead of the click handler.
 */
using Assets.Scripts.Ads;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Game.Views.UI.General;
using Assets.Scripts.Game.Views.UI.Loading;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Social;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    public class GameMenuController : MonoBehaviour
    {
        LoadingView _loadingView;
        LevelManager _levelManager;
        GameController _gameController;

        UserDataManager _userDataManager;
        SocialController _socialController;
        LoginFailedPopupView _loginFailedPopupView;
        AdData _adData;
        AdManager _adManager;
        AudioManager _audioManager;

        /// <summary>
        /// Static, so listeners can subscribe without a reference to this instance; each restart
        /// path raises it with its source before calling Restart.
        /// </summary>
        public static event Action<RestartSource> RestartClicked;

        [Inject]
        public void Initialize(LoadingView loadingView, LevelManager levelManager, GameController gameController,
            GameOverView gameOverView, WatchAdPopup watchAdPopup, NoInternetPopupView noInternetPopup,
            GameData gameData, LoginFailedPopupView loginFailedPopupView, SocialController socialController,
            AdData adData, AdManager adManager, AudioManager audioManager)
        {
            _loadingView = loadingView;
            _levelManager = levelManager;
            _gameController = gameController;
            _socialController = socialController;
            _loginFailedPopupView = loginFailedPopupView;
            _adData = adData;
            _adManager = adManager;
            _audioManager = audioManager;

            // Only failures are handled here; a successful level-over does nothing in this
            // handler.
            _levelManager.OnLevelOver += (success) =>
            {
                if (!success)
                {
                    // A continue is offered only while fewer continues than the limit have been
                    // spent and a rewarded ad is ready. If the limit were 1, the first failure
                    // shows the popup and raises the count to 1, so the second failure goes
                    // straight to game over.
                    if (gameData.ContinuesSpent.Value < GameRules.ContinueLimit &&
                        _adManager.IsRewardedReady())
                    {
                        watchAdPopup.Show();
                        gameData.ContinuesSpent.Value += 1;
                    }
                    else
                    {
                        gameOverView.Show();
                        _gameController.FireGameOver();
                    }
                }
            };

            // A successful rewarded video matches neither branch, so nothing happens here; the
            // continue is carried out by the AdCompleted handler below.
            watchAdPopup.OnCloseComplete += () =>
            {
                if (watchAdPopup.ShouldOpenNoInternetPopup())
                {
                    noInternetPopup.Show();
                    // The handler is declared as null first so the lambda can refer to itself and
                    // unsubscribe, making it run for one close only.
                    Action onNoInternetClosed = null;
                    onNoInternetClosed = () =>
                    {
                        noInternetPopup.OnCloseComplete -= onNoInternetClosed;
                        gameOverView.Show();
                        _gameController.FireGameOver();
                    };
                    noInternetPopup.OnCloseComplete += onNoInternetClosed;
                }
                else if (!watchAdPopup.IsRewardedVideoSuccess())
                {
                    gameOverView.Show();
                    _gameController.FireGameOver();
                }
            };

            // After the bomb callback and a fixed delay, the level is marked as bomb-completed and
            // LevelComplete is run as a coroutine on the level manager. The game then restarts
            // through StartGame whatever success value is reported.
            watchAdPopup.AdCompleted += () =>
            {
                _gameController.DropBomb(GameRules.AdBombWipedRowAmount, () =>
                {
                    // Add a delay for bombs to finish exploding before complete the level
                    Observable.Timer(TimeSpan.FromSeconds(1.2f)).Subscribe(l =>
                    {
                        _levelManager.SetWaCBombDroppedStatus(true);
                        _levelManager.StartCoroutine(_levelManager.LevelComplete((success) =>
                        {
                            _gameController.StartGame();
                        }));

                    });
                });
            };
            // Removing before adding keeps a repeated Initialize from subscribing the handler
            // twice; OnDestroy removes it again.
            _socialController.OnFacebookLoginFailed -= OnFacebookLoginFailed;
            _socialController.OnFacebookLoginFailed += OnFacebookLoginFailed;
        }

        void OnFacebookLoginFailed()
        {
            _loginFailedPopupView.Show();
        }

        void OnDestroy()
        {
            _socialController.OnFacebookLoginFailed -= OnFacebookLoginFailed;
        }

        public void ReturnToMainMenuClicked()
        {
            // Same pattern as the game loader: the object must survive the scene switch so the
            // coroutine it runs can finish, and the completion callback destroys it.
            DontDestroyOnLoad(gameObject);
            StartCoroutine(
                _loadingView.LoadSceneCoroutine(
                    SceneType.MainMenu,
                    LoadSceneMode.Single,
                    () => { Destroy(gameObject); }
                    ));
        }

        public void PauseMenuRestartClicked()
        {
            RestartClicked.SafeInvoke(RestartSource.Pause);
            _gameController.Restart();
        }

        public void GameOverMenuRestartClicked()
        {
            // Finds the main-menu clip by its key, then the audio source on the audio manager that
            // currently holds that clip, so the music can be restarted from the beginning.
            var mainMenuMusic =
                _audioManager.AudioClips.FirstOrDefault(x => x.Key == AudioClipType.MainMenu).Value.Clip;
            var mainMenuAudioSource = _audioManager.GetComponents<AudioSource>().FirstOrDefault(x =>
                x.clip != null && x.clip == mainMenuMusic);

            // When the WaC ad rules allow it and an interstitial is loaded, the restart is
            // deferred: both callbacks are subscribed before the ad is shown, and
            // OnInterstitialResult does the music reset and restart.
            if (_adData.CheckAdShowRequirements(InGameAdTypes.WaC) && _adManager.IsInterstitialReady())
            {
                _adManager.OnInterstitialStarted += OnInterstitialStarted;
                _adManager.OnInterstitialResult += OnInterstitialResult;
                _adManager.ShowInterstitialAds();
                return;
            }


            // Restarts the menu music at full source volume, then lets the audio manager reapply
            // its volume settings before playing.
            mainMenuAudioSource.Stop();
            mainMenuAudioSource.clip = mainMenuMusic;
            mainMenuAudioSource.volume = 1f;
            _audioManager.RefreshVolume();
            mainMenuAudioSource.Play();

            RestartClicked.SafeInvoke(RestartSource.GameOver);
            _gameController.Restart();
        }

        #region Interstitial callbacks

        /// <summary>
        /// Runs once per shown interstitial: it stores the show time under the interstitial key,
        /// mutes the master volume during the ad, and then unsubscribes itself.
        /// </summary>
        void OnInterstitialStarted()
        {
            _adData.LastWatchedAdTimes[InGameAdTypes.InterstitialAd] = System.DateTime.Now;
            _audioManager.MasterVolume.Value = 0;
            _adManager.OnInterstitialStarted -= OnInterstitialStarted;
        }

        /// <summary>
        /// The result value is ignored, so the game restarts whether or not the ad finished. This
        /// repeats the music reset from GameOverMenuRestartClicked.
        /// </summary>
        void OnInterstitialResult(RewardedResult result)
        {
            var mainMenuMusic =
                _audioManager.AudioClips.FirstOrDefault(x => x.Key == AudioClipType.MainMenu).Value.Clip;
            var mainMenuAudioSource = _audioManager.GetComponents<AudioSource>().FirstOrDefault(x =>
                x.clip != null && x.clip == mainMenuMusic);

            mainMenuAudioSource.Stop();
            mainMenuAudioSource.clip = mainMenuMusic;
            mainMenuAudioSource.volume = 1f;
            _audioManager.RefreshVolume();
            mainMenuAudioSource.Play();

            // Removing the started handler again is harmless if it already removed itself, and it
            // covers the case where the ad reports a result without starting.
            _adManager.OnInterstitialStarted -= OnInterstitialStarted;
            _adManager.OnInterstitialResult -= OnInterstitialResult;
            // Restores the volume that was muted in OnInterstitialStarted.
            _audioManager.MasterVolume.Value = 1;
            RestartClicked.SafeInvoke(RestartSource.GameOver);
            _gameController.Restart();
        }

        #endregion

        public void FallClicked()
        {
            _levelManager.Drop();
        }

    }
}
