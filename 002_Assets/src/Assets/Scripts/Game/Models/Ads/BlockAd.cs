/*
 * Runs the interstitial flow for an ad block. FireAd pauses the level, shows the thank-you view,
 * subscribes to the ad manager and, after a one-second delay, requests an interstitial with a
 * three-second timeout. If the ad starts, the timeout is cancelled and audio is muted. The result
 * callback or the timeout then calls OnAdOver, which unhooks the handlers and restores audio. If a
 * block is attached and the ad was fired, OnAdOver also unpauses, raises AdOver, hides the object,
 * grants random stars to CurrentBlock on the next frame, and kills the block if it still carries
 * the ad extension.
 */
using System;
using Assets.Scripts.Ads;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Util;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Models.Ads
{
    public class BlockAd : MonoBehaviour
    {
        /// <summary>
        /// Seconds of real time between FireAd and the interstitial request, while the thank-you
        /// view is already visible.
        /// </summary>
        private const float AdShowDelay = 1f;
        /// <summary>
        /// Seconds after the request within which the ad must report that it started; otherwise
        /// OnAdOver runs anyway.
        /// </summary>
        private const float AdTimeout = 3f;
        private AdManager _adManager;
        private LevelManager _levelManager;
        private GameData _gameData;
        private AdData _adData;
        private ThanksForWatchingView _thanksForWatchingView;
        /// <summary>
        /// Set by FireAd and cleared by OnAdOver; a call to OnAdOver without it only unhooks the
        /// handlers and restores audio.
        /// </summary>
        private bool _fired;
        private IDisposable _addStarDisposable;
        private IDisposable _showAdDisposable;
        private AudioManager _audioManager;
        private IDisposable _adTimeoutDisposable;

        public event Action AdOver;

        public Block CurrentBlock { get; set; }

        [Inject]
        public void Initialize(AdManager adManager, LevelManager levelManager, GameData gameData, AdData adData, ThanksForWatchingView thanksForWatchingView, AudioManager audioManager)
        {
            _levelManager = levelManager;
            _adManager = adManager;
            _gameData = gameData;
            _adData = adData;
            _audioManager = audioManager;
            _thanksForWatchingView = thanksForWatchingView;

            // Starts inactive; AdBlockExtension activates it when it attaches the object to a
            // block.
            Hide();
        }

        private void OnDestroy()
        {
            _adManager.OnInterstitialResult -= OnInterstitialResult;
            _adManager.OnInterstitialStarted -= OnInterstitialStarted;

            _addStarDisposable.SafeDispose();
            _showAdDisposable.SafeDispose();
            _adTimeoutDisposable.SafeDispose();
        }

        private void OnInterstitialStarted()
        {
            _adData.LastWatchedAdTimes[InGameAdTypes.AdBlock] = DateTime.Now;
            _audioManager.MasterVolume.Value = 0;

            // Once the ad has begun, the timeout is cancelled so it cannot cut the ad short; the
            // result callback ends the flow instead.
            _adTimeoutDisposable.SafeDispose();
        }

        private void OnInterstitialResult(RewardedResult result)
        {
            _adData.LastWatchedAdTimes[InGameAdTypes.AdBlock] = DateTime.Now;

            _audioManager.MasterVolume.Value = 1;
            _audioManager.RefreshVolume();

            OnAdOver();
        }

        public void FireAd()
        {
            _adData.FireAdCellTrigger();
            _fired = true;
            // The pause is keyed by this object and released with the same key in OnAdOver.
            _levelManager.SetPaused(this, true);
            _thanksForWatchingView.Show();


            _adManager.OnInterstitialResult += OnInterstitialResult;
            _adManager.OnInterstitialStarted += OnInterstitialStarted;

            _showAdDisposable.SafeDispose();
            // The timer counts unscaled time on the main thread, so Time.timeScale does not slow
            // or stop it.
            _showAdDisposable = Observable.Timer(TimeSpan.FromSeconds(AdShowDelay), Scheduler.MainThreadIgnoreTimeScale)
                .Subscribe(l =>
                {

                    _adManager.ShowInterstitialAds();

                    _adTimeoutDisposable.SafeDispose();
                    _adTimeoutDisposable = Observable.Timer(TimeSpan.FromSeconds(AdTimeout), Scheduler.MainThreadIgnoreTimeScale)
                        .Subscribe(l1 => OnAdOver());
                });
        }

        private void OnAdOver()
        {
            _adManager.OnInterstitialResult -= OnInterstitialResult;
            _adManager.OnInterstitialStarted -= OnInterstitialStarted;

            _audioManager.MasterVolume.Value = 1;
            _audioManager.RefreshVolume();

            // A second call, e.g. the timeout firing after a result that arrived without a start,
            // stops here because _fired is already false.
            if (CurrentBlock == null || !_fired)
            {
                return;
            }

            _thanksForWatchingView.Hide();


            _addStarDisposable.SafeDispose();
            _levelManager.SetPaused(this, false);
            AdOver.SafeInvoke();
            // The NextFrame subscription below is not tied to this object, so the reward still
            // runs after deactivation.
            gameObject.SetActive(false);

            _addStarDisposable = Observable.NextFrame(FrameCountType.Update).Subscribe(unit =>
            {
                // Integer Random.Range excludes its upper bound, so the +1 makes AdBlockStarMax
                // reachable: with 1 and 3 the reward is 1, 2 or 3 stars. CurrentBlock is read when
                // the frame arrives.
                _gameData.AddStar(CurrentBlock, UnityEngine.Random.Range(GameRules.AdBlockStarMin, GameRules.AdBlockStarMax + 1));
            });

            _fired = false;
            Hide();

            // Only kills the block if it still carries the ad extension; FireAd normally resets it
            // first. The timeout ends either way, so it cannot end a later ad.
            if (!(CurrentBlock.BlockExtension is AdBlockExtension))
            {
                _adTimeoutDisposable.SafeDispose();
                return;
            }

            CurrentBlock.Kill();
            CurrentBlock.BlockExtension = null;

            _thanksForWatchingView.Hide();

            _adTimeoutDisposable.SafeDispose();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
