/*
 * Turns gameplay, ad, tutorial, settings, social, push-notification and purchase signals into
 * named events sent to the injected analytics manager. The constructor attaches handlers to static
 * events, to events on the injected data and manager objects, and to reactive values whose
 * subscriptions it keeps in a disposable collection. The finalizer disposes that collection and
 * detaches the handlers that were attached by method name. Several handlers keep the last state
 * they reported so that repeated signals are not sent twice. Examples are one end event per game
 * start time, failure events until a success resets them, settings only on an on/off flip, and
 * logo clicks at most once per twenty seconds.
 */
using System;
using System.Collections.Generic;
using Assets.Plugins.Raldadex.Vibration;
using Assets.Scripts.Ads;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Notification;
using Assets.Scripts.Social;
using Raldadex.Analytics;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Game.Controllers
{
    public class AnalyticsController
    {
        /// <summary>
        /// Reactive subscriptions made in the constructor; the finalizer disposes and clears them
        /// together.
        /// </summary>
        private readonly ICollection<IDisposable> _disposables;
        private readonly GameData _gameData;

        private readonly IAnalyticsManager _analyticsManager;
        private readonly SceneData _sceneData;
        private readonly ScreenData _screenData;
        private readonly TutorialData _tutorialData;
        private readonly AudioManager _audioManager;
        private readonly VibrationController _vibrationController;
        private readonly AdData _adData;
        private readonly SavableLevelStateData _savableLevelStateData;
        private readonly SocialController _socialController;
        private readonly OneSignalManager _oneSignalManager;
        private readonly UserDataManager _userDataManager;
        private readonly AdManager _adManager;

        /// <summary>
        /// Start time of the game that the last end event was sent for. SendGameOverEvent compares
        /// it with the current start time, so game over, pause restart and new game together send
        /// at most one end event per start time.
        /// </summary>
        private float _lastSentGameOverTime;
        /// <summary>
        /// Last reported on/off states for effects, music and vibration; a change event is sent
        /// only when a new value differs from these.
        /// </summary>
        private bool _lastEffectVolume;
        private bool _lastMusicVolume;
        private bool _lastVibrationSetting;
        /// <summary>
        /// Time.time of the last logo click that was actually logged.
        /// </summary>
        private float _lastLogoClickEventTime;
        /// <summary>
        /// Minimum seconds between two logged logo clicks.
        /// </summary>
        private const float LogoClickEventMinInterval = 20.0f;

        /// <summary>
        /// Set by a replay from the game-over screen, so the GameStarted that follows does not send
        /// a generic start event on top of game_start_with_replay.
        /// </summary>
        private bool _skipGameStartOnce;

        public AnalyticsController(IAnalyticsManager analyticsManager, GameData gameData, SceneData sceneData,
            ScreenData screenData, TutorialData tutorialData, AudioManager audioManager,
            VibrationController vibrationController, AdData adData, SavableLevelStateData savableLevelStateData,
            SocialController socialController, OneSignalManager oneSignalManager, UserDataManager userDataManager, AdManager adManager)
        {
            _disposables = new LinkedList<IDisposable>();
            _socialController = socialController;
            _analyticsManager = analyticsManager;
            _gameData = gameData;
            _sceneData = sceneData;
            _screenData = screenData;
            _tutorialData = tutorialData;
            _audioManager = audioManager;
            _vibrationController = vibrationController;
            _oneSignalManager = oneSignalManager;
            _adData = adData;
            _savableLevelStateData = savableLevelStateData;
            _adManager = adManager;

            GameController.GameStarted += GameControllerOnGameStarted;
            GameController.GameOver += GameControllerOnGameOver;
            _sceneData.OnSceneChange += OnSceneChange;
            _adManager.OnRewardedStarted += OnRewardedStarted;
            _adManager.OnBannerFailedToLoad += OnBannerFailedToLoad;
            _adManager.OnRewardedResult += OnRewardedResult;
            _adManager.OnInterstitialResult += OnInterstitialResult;

            _disposables.Add(_screenData.Screen.Subscribe(OnScreenChange));

            _tutorialData.OnTutorialStart += OnTutorialStart;
            _tutorialData.OnTutorialStep += OnTutorialStep;
            _tutorialData.OnTutorialCompleted += OnTutorialCompleted;
            _gameData.OnBadgeLevelUp += OnBadgeLevelUp;
            GameMenuController.RestartClicked += OnGameRestart;

            // The last-known states are seeded before subscribing, so a current value delivered at
            // subscription matches the stored state and logs nothing. A volume above 0.01 counts
            // as on.
            _lastVibrationSetting = _vibrationController.Active.Value;
            _lastMusicVolume = _audioManager.AmbientVolume.Value > 0.01f;
            _lastEffectVolume = _audioManager.EffectVolume.Value > 0.01f;

            _disposables.Add(_audioManager.EffectVolume.Subscribe(EffectVolumeChanged));
            _disposables.Add(_audioManager.AmbientVolume.Subscribe(MusicVolumeChanged));
            _disposables.Add(_vibrationController.Active.Subscribe(VibrationSettingChanged));
            LogoAnimator.OnClick += LogoAnimatorOnClick;
            // Starting one interval in the past lets the first click be logged even early in the
            // session. At Time.time 5, 5 - (-20) = 25, which is not below 20, so the click passes.
            _lastLogoClickEventTime = -LogoClickEventMinInterval;
            _adData.OnAdCellTrigger += OnAdCellTrigger;
            _adData.OnAdBombEncounter += OnAdBombEncounter;
            _adData.OnAdBombClick += OnAdBombClick;
            ContinuePopupView.OnNewGame += OnNewGame;
            _socialController.OnFacebookLoginStart += OnFacebookLoginStart;
            _socialController.OnFacebookEventSuccess += OnFacebookLoginSuccess;
            RateUsButtonView.RateUsClicked += RateUsClicked;
            // Only the LoadLast mode leads to a continue event, and OnContinueGame still requires
            // a saved level to exist.
            _disposables.Add(_gameData.GameMode.Subscribe(mode =>
            {
                if(mode == GameMode.LoadLast)
                {
                    OnContinueGame();
                }
            }));

            _userDataManager = userDataManager;

            // The registration result flag is ignored, so any completed registration logs
            // push_notification_enable.
            _oneSignalManager.OnRegisterCompleted += (b => { PushNotificationEnabled(); });
            _oneSignalManager.OnNotificationOpened += (s => { PushNotificationOpened(s); });
            // Each PurchaseSuccess message on the default broker logs purchase_no_ads.
            MessageBroker.Default.Receive<PurchaseSuccess>().Subscribe(_ =>
            {
                PurchaseNoAdd();
            });
        }
        
        /// <summary>
        /// Disposes the reactive subscriptions and detaches the handlers that the constructor
        /// attached by method name.
        /// </summary>
        ~AnalyticsController()
        {
            _disposables.DisposeAndClear();
            GameController.GameStarted -= GameControllerOnGameStarted;
            GameController.GameOver -= GameControllerOnGameOver;
            _sceneData.OnSceneChange -= OnSceneChange;
            _adManager.OnBannerFailedToLoad -= OnBannerFailedToLoad;
            _adManager.OnRewardedStarted -= OnRewardedStarted;
            _adManager.OnRewardedResult -= OnRewardedResult;
            _adManager.OnInterstitialResult -= OnInterstitialResult;
            _tutorialData.OnTutorialStart -= OnTutorialStart;
            _tutorialData.OnTutorialStep -= OnTutorialStep;
            _tutorialData.OnTutorialCompleted -= OnTutorialCompleted;
            _gameData.OnBadgeLevelUp -= OnBadgeLevelUp;
            GameMenuController.RestartClicked -= OnGameRestart;
            LogoAnimator.OnClick -= LogoAnimatorOnClick;
            _adData.OnAdCellTrigger -= OnAdCellTrigger;
            _adData.OnAdBombEncounter -= OnAdBombEncounter;
            _adData.OnAdBombClick -= OnAdBombClick;
            ContinuePopupView.OnNewGame -= OnNewGame;
            _socialController.OnFacebookLoginStart -= OnFacebookLoginStart;
            _socialController.OnFacebookEventSuccess -= OnFacebookLoginSuccess;
            RateUsButtonView.RateUsClicked -= RateUsClicked;
        }

        /// <summary>
        /// Sends a start event with the current mode, unless a game-over replay has already logged
        /// its own start. The skip flag is consumed by exactly one call.
        /// </summary>
        private void GameControllerOnGameStarted()
        {
            if(_skipGameStartOnce)
            {
                _skipGameStartOnce = false;
                return;
            }

            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.start, new AnalyticsParameter("mode", _gameData.GameMode.Value.ToString()));
        }

        private void GameControllerOnGameOver()
        {
            SendGameOverEvent("game_lost");
        }

        private void OnSceneChange(SceneType oldScene, SceneType newScene)
        {
        }

        /// <summary>
        /// A restart from pause ends the running game, so it sends an end event with trigger
        /// game_restart. A restart from game over sends no end event here; it logs the replay start
        /// and suppresses the next generic start. Any other source logs nothing.
        /// </summary>
        private void OnGameRestart(RestartSource source)
        {
            switch(source)
            {
                case RestartSource.Pause:
                {
                    SendGameOverEvent("game_restart");
                    break;
                }
                case RestartSource.GameOver:
                {
                    _skipGameStartOnce = true;
                    _analyticsManager.LogEvent("game_start_with_replay", new AnalyticsParameter("mode", _gameData.GameMode.Value.ToString()));
                    break;
                }
            }
        }

        /// <summary>
        /// Returns early when the stored time equals the current game's start time, because that
        /// game has already produced an end event. Score is the level number in Speed mode and the
        /// classic score truncated to int otherwise. Duration is seconds since the game start.
        /// Example: a game started at 30.0 and lost at 95.5 sends duration 65.5 and stores 30.0, so
        /// a later new_game for the same game is dropped.
        /// </summary>
        private void SendGameOverEvent(string trigger)
        {
            if(Mathf.Approximately(_lastSentGameOverTime, _gameData.LastGameStartTime))
            {
                return;
            }
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.end,
            new AnalyticsParameter("mode", _gameData.GameMode.Value.ToString()),
            new AnalyticsParameter("stars", _gameData.StarCount.Value),
            new AnalyticsParameter("score", _gameData.GameMode.Value == GameMode.Speed ? _gameData.LevelNo.Value : (int)_gameData.ClassicScore.Value),
            new AnalyticsParameter("duration", Time.time - _gameData.LastGameStartTime),
            new AnalyticsParameter("trigger", trigger),
            new AnalyticsParameter("round_count", _gameData.LevelNo.Value),
            new AnalyticsParameter("speedup_count", _gameData.InstantDropCount.Value));
            _lastSentGameOverTime = _gameData.LastGameStartTime;
        }

        /// <summary>
        /// Only set to false, never back to true, in this class, so one instance sends at most one
        /// ad_banner_fail.
        /// </summary>
        private bool _lastBannerStatus = true;
        private void OnBannerFailedToLoad(string error)
        {
            if(!_lastBannerStatus)
            {
                return;
            }
            _analyticsManager.LogEvent("ad_banner_fail", new AnalyticsParameter("error", error));
            _lastBannerStatus = false;
        }

        /// <summary>
        /// Sends an impression for a rewarded video and re-arms failure logging, so the next
        /// failure after a started video is reported.
        /// </summary>
        private void OnRewardedStarted()
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "RewardedAds start event triggered.");
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.ad_video_impression,
                new AnalyticsParameter("providerName", "UnityAds"),
                new AnalyticsParameter("rewarded", true),
                new AnalyticsParameter("mode", _gameData.GameMode.Value.ToString()),
                new AnalyticsParameter("duration", Time.time - _gameData.LastGameStartTime),
                new AnalyticsParameter("score", _gameData.GameMode.Value == GameMode.Speed ? _gameData.LevelNo.Value : (int)_gameData.ClassicScore.Value)
                );
            _lastRewardedVideoStatus = true;
        }

        /// <summary>
        /// False after a rewarded failure is logged. A start or a finished result sets it back to
        /// true, so a run of failures with neither in between logs only the first.
        /// </summary>
        private bool _lastRewardedVideoStatus = true;
        /// <summary>
        /// Finnished sends ad_traffic and re-arms failure logging. Any other result sends
        /// ad_rewarded_fail once, labelled Error for RewardedResult.Error and Skipped for every
        /// other value.
        /// </summary>
        private void OnRewardedResult(RewardedResult rewardedResult)
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Rewarded video finnish event triggered: ");
            switch(rewardedResult)
            {
                case RewardedResult.Finnished:
                {
                    _analyticsManager.LogGenericEvent(GenericAnalyticEvent.ad_traffic,
                        new AnalyticsParameter("providerName", "UnityAds"),
                        new AnalyticsParameter("rewarded", true),
                        new AnalyticsParameter("mode", _gameData.GameMode.Value.ToString()),
                        new AnalyticsParameter("duration", Time.time - _gameData.LastGameStartTime),
                        new AnalyticsParameter("score", _gameData.GameMode.Value == GameMode.Speed ? _gameData.LevelNo.Value : (int)_gameData.ClassicScore.Value)
                        );
                    _lastRewardedVideoStatus = true;
                    break;
                }
                default:
                {
                    if(!_lastRewardedVideoStatus)
                    {
                        break;
                    }
                    var error = rewardedResult == RewardedResult.Error ? "Error" : "Skipped";
                    _analyticsManager.LogEvent("ad_rewarded_fail",
                        new AnalyticsParameter("providerName", "UnityAds"),
                        new AnalyticsParameter("rewarded", true),
                        new AnalyticsParameter("mode", _gameData.GameMode.Value.ToString()),
                        new AnalyticsParameter("duration", Time.time - _gameData.LastGameStartTime),
                        new AnalyticsParameter("score", _gameData.GameMode.Value == GameMode.Speed ? _gameData.LevelNo.Value : (int)_gameData.ClassicScore.Value),
                        new AnalyticsParameter("error", error)
                        );
                    _lastRewardedVideoStatus = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Interstitial failures have no once-only flag, so each result other than Finnished sends
        /// ad_interstitial_fail. A finished interstitial logs nothing.
        /// </summary>
        private void OnInterstitialResult(RewardedResult result)
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Interstitial video finished event triggered.");
            switch(result)
            {
                case RewardedResult.Finnished:
                    break;
                default:
                    var error = result == RewardedResult.Error ? "Error" : "Skipped";
                    _analyticsManager.LogEvent("ad_interstitial_fail",
                        new AnalyticsParameter("providerName", "UnityAds"),
                        new AnalyticsParameter("interstitial", true),
                        new AnalyticsParameter("mode", _gameData.GameMode.Value.ToString()),
                        new AnalyticsParameter("duration", Time.time - _gameData.LastGameStartTime),
                        new AnalyticsParameter("score", _gameData.GameMode.Value == GameMode.Speed ? _gameData.LevelNo.Value : (int)_gameData.ClassicScore.Value),
                        new AnalyticsParameter("error", error)
                        );
                    break;
            }
        }

        /// <summary>
        /// Public, and not attached to any event in this class. It sends resume with the time
        /// elapsed since the game started, the star count and the same mode-dependent score as the
        /// end event.
        /// </summary>
        public void WatchAndContinuePopup()
        {
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.resume,
            new AnalyticsParameter("duration", Time.time - _gameData.LastGameStartTime),
            new AnalyticsParameter("stars", _gameData.StarCount.Value),
            new AnalyticsParameter("score", _gameData.GameMode.Value == GameMode.Speed ? _gameData.LevelNo.Value : (int)_gameData.ClassicScore.Value));
        }

        /// <summary>
        /// The screen name is the enum value's text.
        /// </summary>
        private void OnScreenChange(ScreenType screenType)
        {
            // The None and Settings screens produce no screen event.
            if(screenType == ScreenType.None || screenType == ScreenType.Settings)
            {
                return;
            }
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.screen, new AnalyticsParameter("screen_name", screenType.ToString()));
        }

        private void OnTutorialStart(TutorialType tutorialType)
        {
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.tutorial_start, new AnalyticsParameter("tutorial_id", tutorialType.ToString()));
        }

        /// <summary>
        /// The index i is sent as tutorial_step together with the step name.
        /// </summary>
        private void OnTutorialStep(TutorialType tutorialType, int i, string stepName)
        {
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.tutorial_step, new AnalyticsParameter("tutorial_id", tutorialType.ToString()),
            new AnalyticsParameter("tutorial_step", i),
            new AnalyticsParameter("step_name", stepName));
        }

        private void OnTutorialCompleted(TutorialType tutorialType)
        {
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.tutorial_complete, new AnalyticsParameter("tutorial_id", tutorialType.ToString()));
        }

        /// <summary>
        /// The badge value is sent as the new level index.
        /// </summary>
        private void OnBadgeLevelUp(int badge)
        {
            _analyticsManager.LogGenericEvent(GenericAnalyticEvent.level_up, new AnalyticsParameter("new_level_index", badge));
        }

        /// <summary>
        /// Logs only flips of the vibration setting, sending the new state as the text True or
        /// False.
        /// </summary>
        private void VibrationSettingChanged(bool state)
        {
            if(_lastVibrationSetting == state)
            {
                return;
            }

            _lastVibrationSetting = state;
            _analyticsManager.LogEvent("vibration_changed", new AnalyticsParameter("state", state.ToString()));
        }

        /// <summary>
        /// A change from 0.5 to 0.3 stays on and logs nothing, while a change from 0.3 to 0 logs
        /// music_changed with False.
        /// </summary>
        private void MusicVolumeChanged(float volume)
        {
            var volState = volume > 0.01f;
            if(_lastMusicVolume == volState)
            {
                return;
            }

            _lastMusicVolume = volState;
            _analyticsManager.LogEvent("music_changed", new AnalyticsParameter("state", volState.ToString()));
        }

        /// <summary>
        /// Uses the same on/off rule as music, reported as soundfx_changed.
        /// </summary>
        private void EffectVolumeChanged(float volume)
        {
            var volState = volume > 0.01f;
            if(_lastEffectVolume == volState)
            {
                return;
            }

            _lastEffectVolume = volState;
            _analyticsManager.LogEvent("soundfx_changed", new AnalyticsParameter("state", volState.ToString()));
        }

        /// <summary>
        /// A click less than 20 seconds after the last logged one is dropped, and dropped clicks do
        /// not move the window. Clicks at 30, 40 and 51 are logged at 30 and 51.
        /// </summary>
        private void LogoAnimatorOnClick()
        {
            if(Time.time - _lastLogoClickEventTime < LogoClickEventMinInterval)
            {
                return;
            }

            _analyticsManager.LogEvent("pliq_icon_engagement");
            _lastLogoClickEventTime = Time.time;
        }

        /// <summary>
        /// The ad cell and ad bomb handlers each send one event with no parameters per signal, with
        /// no throttling.
        /// </summary>
        private void OnAdCellTrigger()
        {
            _analyticsManager.LogEvent("ad_cell_active");
        }

        private void OnAdBombClick()
        {
            _analyticsManager.LogEvent("ad_bomb_click");
        }

        private void OnAdBombEncounter()
        {
            _analyticsManager.LogEvent("ad_bomb_encounter");
        }

        /// <summary>
        /// A new game from the continue popup closes the previous game with trigger new_game,
        /// subject to the once-per-game check.
        /// </summary>
        private void OnNewGame()
        {
            SendGameOverEvent("new_game");
        }

        /// <summary>
        /// The reported mode is read from the saved level state, not from GameData.
        /// </summary>
        private void OnContinueGame()
        {
            if(!_savableLevelStateData.SaveExists)
            {
                return;
            }

            // Sent once for each time the game mode becomes LoadLast while a save exists.
            _analyticsManager.LogEvent("game_continue", new AnalyticsParameter("mode", _savableLevelStateData.SavableLevelState.GameMode.ToString()));
        }

        private void OnFacebookLoginStart()
        {
            _analyticsManager.LogEvent("facebook_login");
        }

        private void OnFacebookLoginSuccess()
        {
            _analyticsManager.LogEvent("facebook_login_success");
        }

        private void RateUsClicked()
        {
            _analyticsManager.LogEvent("rate_us_click");
        }

        private void PushNotificationEnabled()
        {
            _analyticsManager.LogEvent("push_notification_enable");
        }

        /// <summary>
        /// The notification identifier is sent as message_name.
        /// </summary>
        private void PushNotificationOpened(string notificationId)
        {
            _analyticsManager.LogEvent("push_notification_click", new AnalyticsParameter("message_name", notificationId));
        }

        /// <summary>
        /// Public, and not attached to any event here. It reads the user's progress at call time,
        /// sending the badge count under badge_id, whereas PurchaseNoAdd sends it as badge_count.
        /// </summary>
        public void NoAdButtonClicked()
        {
            _analyticsManager.LogEvent(
                "no_ads_click", 
                new AnalyticsParameter("high_score", _userDataManager.UserData.userProgress.highScore),
                new AnalyticsParameter("star_count", _userDataManager.UserData.userProgress.starCount),
                new AnalyticsParameter("badge_id", _userDataManager.UserData.userProgress.badgeCount)
            );
        }

        /// <summary>
        /// The registration date is sent in its default string form, next to the stored country
        /// code.
        /// </summary>
        private void PurchaseNoAdd()
        {
            _analyticsManager.LogEvent(
                "purchase_no_ads", 
                new AnalyticsParameter("high_score", _userDataManager.UserData.userProgress.highScore),
                new AnalyticsParameter("badge_count", _userDataManager.UserData.userProgress.badgeCount),
                new AnalyticsParameter("country_code", _userDataManager.UserData.userCountryCode),
                new AnalyticsParameter("registration_date", _userDataManager.UserData.registrationDate.ToString())
            );
        }
    }
}
