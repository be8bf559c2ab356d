/*
 * A popup offering a rewarded ad. Show starts a seven‑second countdown on unscaled time that
 * closes the popup if it runs out while the timer is visible. The watch button first checks for
 * internet and closes with a flag set when there is none. Otherwise it pauses the level,
 * subscribes to AdManager for one result and shows the ad. OnWatchVideoFinished unpauses and
 * reloads ads; success plays a sound, raises AdCompleted and hides, and failure closes through
 * CloseClicked, raising OnClose. Callers read IsRewardedVideoSuccess and ShouldOpenNoInternetPopup
 * afterwards.
 */
using Assets.Scripts.Ads;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Utility;
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class WatchAdPopup : Popup
    {
        private const float TimerDuration = 7f;
        private const float AdTimeout = 3f;

        [SerializeField] private Image _timerFill;
        [SerializeField] private Button _watchAdButton;
        [SerializeField] private Image _watchAdButtonImage;
        [SerializeField] private Image _watchAdIconImage;
        [SerializeField] private TextMeshProUGUI _watchAdButtonText;

        private AdManager _adManager;
        private AdData _adData;
        private LevelManager _levelManager;
        private GameData _gameData;
        private AudioManager _audioManager;
        private AnalyticsController _analyticsController;

        private bool _isVideoRewardEarned = false;
        private bool _shouldOpenNoInternetPopup = false;

        public event System.Action OnClose;
        public event System.Action AdCompleted;

        private Tween _fillTween;

        [Inject]
        public void Initialize(AdManager adManager, AdData adData, LevelManager levelManager,
            GameData gameData, AudioManager audioManager, AnalyticsController analyticsController)
        {
            _adManager = adManager;
            _audioManager = audioManager;
            _adData = adData;
            _levelManager = levelManager;
            _gameData = gameData;
            _analyticsController = analyticsController;

            gameObject.SetActive(true);

            // Starts loading an ad at injection, so one can be ready by the time the button is
            // pressed.
            _adManager.LoadRewardedAds();
        }

        private void OnRewardedStarted()
        {
            // Mutes all audio while the ad plays; the result handler sets it back to full volume,
            // not to any earlier level.
            _audioManager.MasterVolume.Value = 0f;
            _audioManager.RefreshVolume();
        }
        
        private void OnRewardedResult(RewardedResult result)
        {
            _audioManager.MasterVolume.Value = 1f;
            _audioManager.RefreshVolume();
            // Error and Skipped count as failure; any other result counts as earned.
            if (result == RewardedResult.Error || result == RewardedResult.Skipped)
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
                    $"AdManager_OnAdError Error > {result}", "WatchAdPopup");
                OnWatchVideoFinished(false);
            }
            else
            {
                _isVideoRewardEarned = true;
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
                    $"AdManager_OnAdRewarded", "WatchAdPopup");

                OnWatchVideoFinished(true);
            }

            // Unsubscribes after the first result, pairing with the subscription made on each
            // button press.
            _adManager.OnRewardedStarted -= OnRewardedStarted;
            _adManager.OnRewardedResult -= OnRewardedResult;
        }
        
        private void Awake()
        {
            // Hides the object as soon as it wakes.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this is harmless when no ad
            // was shown.
            _adManager.OnRewardedStarted -= OnRewardedStarted;
            _adManager.OnRewardedResult -= OnRewardedResult;

            _fillTween.Kill();
            _adTimeoutDisposable.SafeDispose();
            _adRewardedDisposable.SafeDispose();
        }

        private bool _isButtonPressed = false;
        private System.IDisposable _adTimeoutDisposable;
        private System.IDisposable _adRewardedDisposable;

        public override void Show()
        {
            base.Show();

            _analyticsController.WatchAndContinuePopup();

            _adRewardedDisposable.SafeDispose();
            // A second way to mark the reward as earned, by an AdRewarded message; it is recreated
            // on each Show and disposed when the ad finishes.
            _adRewardedDisposable = MessageBroker.Default.Receive<AdRewarded>().Subscribe((_) =>
            {
                Debug.Log("============> Message Broker TRUE");
                _isVideoRewardEarned = true;
            });

            // Per-showing state is reset, so a reused popup starts fresh.
            _isButtonPressed = false;
            _isVideoRewardEarned = false;
            _shouldOpenNoInternetPopup = false;
            
            _fillTween.Kill();

            // The timer container is hidden, then shown again, with the fill restarting full.
            SetTimerState(false);
            _fillTween.Kill();

            SetTimerState(true);
            _timerFill.fillAmount = 1f;
            // Unscaled time lets the countdown run while the game's timescale is 0. It closes the
            // popup only if the timer is still visible.
            _fillTween = _timerFill.DOFillAmount(0f, TimerDuration).SetEase(Ease.Linear).SetUpdate(true)
                .OnComplete(() =>
                {
                    if (_timerFill.gameObject.activeInHierarchy)
                        CloseClicked();
                });
        }

        /// <summary>
        /// Shared exit for dismissal, timeout, missing internet and failed ads; it hides first,
        /// then raises OnClose.
        /// </summary>
        public void CloseClicked()
        {
            Hide();
            OnClose.SafeInvoke();
        }

        private void SetTimerState(bool b)
        {
            _timerFill.transform.parent.gameObject.SetActive(b);
        }

        public bool ShouldOpenNoInternetPopup()
        {
            return _shouldOpenNoInternetPopup;
        }

        public bool IsRewardedVideoSuccess()
        {
            return _isVideoRewardEarned;
        }

        public void OnWatchVideoButtonClicked()
        {
            // With no connection, the popup closes and the flag tells the listener to open the
            // no-internet popup.
            _shouldOpenNoInternetPopup = !PliqUtils.HasInternetConnection();
            
            if (_shouldOpenNoInternetPopup)
            {
                CloseClicked();
                return;
            }

            // Ignores further taps until the next Show resets the flag.
            if (!_isButtonPressed)
            {
                _isButtonPressed = true;
                // Pauses with this popup as owner; the matching unpause is in
                // OnWatchVideoFinished.
                _levelManager.SetPaused(this, true);
                // Stops the countdown so it cannot close the popup while the ad is showing.
                _fillTween.Kill();
                _isVideoRewardEarned = false;
                _adManager.OnRewardedStarted += OnRewardedStarted;
                _adManager.OnRewardedResult += OnRewardedResult;
                _adManager.ShowRewardedAds(0f, 0f);
            }
        }

        private void OnWatchVideoFinished(bool isSuccess)
        {
            // Stops listening for AdRewarded messages once a result has arrived.
            _adRewardedDisposable.Dispose();
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error,
                "Watch Ad Completed => " + isSuccess.ToString(), "WatchAdPopup");

            _levelManager.SetPaused(this, false);
            // Starts loading the next ad right away, whatever the outcome.
            _adManager.LoadRewardedAds();
            _adTimeoutDisposable.SafeDispose();
            if (!isSuccess)
            {
                CloseClicked();
                return;
            }
            // On success OnClose is not raised; listeners learn of it through AdCompleted.
            _audioManager.Play(AudioClipType.WaCBomb, 1f, false, 1f);
            AdCompleted.SafeInvoke();
            Hide();
        }
    }
}
