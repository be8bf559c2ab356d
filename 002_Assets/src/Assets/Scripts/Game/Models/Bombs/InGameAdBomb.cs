/*
 * Runs a tappable bomb on the grid that plays an interstitial ad. Appear places it at a grid cell,
 * activates it and records the encounter. Update hit-tests clicks while it is active and the level
 * is running. Explode records the click, sets the level's ad-bomb status, pauses, subscribes to
 * the ad manager and requests an interstitial with a three-second timeout. If the ad starts, audio
 * is muted and the timeout is cancelled. The result or the timeout calls AdOver, which unhooks the
 * handlers, unpauses, restores audio and raises OnAdOver.
 */
using System;
using Assets.Scripts.Ads;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Util;
using UniRx;
using Zenject;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Bombs
{
    public class InGameAdBomb : MonoBehaviour
    {
        /// <summary>
        /// Seconds of real time allowed for the ad to report its start before AdOver runs anyway.
        /// </summary>
        private const float AdTimeout = 3;
        private LevelManager _levelManager;
        private AdManager _adManager;
        private AdData _adData;
        private Camera _camera;
        private IDisposable _adTimeoutDisposable;
        private AudioManager _audioManager;
        public event Action OnAppear;
        public event Action OnDisappear;
        public event Action OnExplode;
        public event Action OnAdOver;

        public bool Active { get; private set; }
        public Vector2Int CurrentIndex { get; private set; }

        [Inject]
        public void Initialize(LevelManager levelManager, AdData adData, AudioManager audioManager, AdManager adManager)
        {
            _audioManager = audioManager;
            _levelManager = levelManager;
            _adManager = adManager;
            _adData = adData;

            _camera = Camera.main;

            // Entering a level only clears Active and raises OnDisappear; the bomb is not reset.
            _levelManager.OnPostLevelEntered += Disappear;
        }

        private void Update()
        {
            // A speed multiplier at or below 0.01 counts as stopped, so clicks are ignored then,
            // as they are while paused.
            if (Active && Input.GetMouseButtonDown(0) && !_levelManager.Paused && _levelManager.SpeedMultiplier > 0.01f)
            {
                // The mouse ray is intersected with a plane facing the camera through the bomb.
                // The hit counts if its 2D distance is under one cell width: with a width of 1, a
                // hit 0.8 away explodes and one 1.2 away does not.
                var plane = new Plane(Vector3.back, transform.position);
                var ray = _camera.ScreenPointToRay(Input.mousePosition);
                float dist;

                if (plane.Raycast(ray, out dist) &&
                    Vector2.Distance(ray.GetPoint(dist), transform.position) < _levelManager.Grid.SizePerElement.x)
                {
                        Explode();
                }
            }
        }

        private void OnDestroy()
        {
            _adManager.OnInterstitialResult -= OnInterstitialResult;
            _adManager.OnInterstitialStarted -= OnInterstitialStarted;
            _adTimeoutDisposable.SafeDispose();
        }

        private void OnInterstitialResult(RewardedResult result)
        {
            _adData.LastWatchedAdTimes[InGameAdTypes.AdBomb] = DateTime.Now;
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Exception, "Interstitial Result => " + result, "InGameAdBomb");

            _audioManager.MasterVolume.Value = 1;
            _audioManager.RefreshVolume();

            AdOver();
        }

        private void OnInterstitialStarted()
        {
            _adData.LastWatchedAdTimes[InGameAdTypes.AdBomb] = DateTime.Now;
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Exception, "Interstitial Start", "InGameAdBomb");

            _audioManager.MasterVolume.Value = 0;

            // Once the ad has begun, the timeout is cancelled so the result callback alone ends
            // the flow.
            _adTimeoutDisposable.SafeDispose();
        }

        public void Appear(Vector2Int index)
        {
            _audioManager.Play(AudioClipType.BombDrop);

            Active = true;
            gameObject.SetActive(true);

            CurrentIndex = index;
            // The stored index and the world position both come from the grid, so they stay
            // consistent.
            transform.position = _levelManager.Grid.GetIndexLocation(index);

            _adData.FireAdBombEncounter();

            OnAppear.SafeInvoke();
        }

        /// <summary>
        /// Does not deactivate the game object; OnDisappear listeners handle visuals.
        /// </summary>
        public void Disappear()
        {
            Active = false;
            OnDisappear.SafeInvoke();
        }

        private void Explode()
        {
            _adData.FireAdBombClick();
            _levelManager.SetAdBombDroppedStatus(true);

            // Clearing Active first stops Update from exploding the bomb again on later clicks.
            Active = false;
            OnExplode.SafeInvoke();
            // The pause is keyed by this object and released with the same key in AdOver.
            _levelManager.SetPaused(this, true);

            _adManager.OnInterstitialResult += OnInterstitialResult;
            _adManager.OnInterstitialStarted += OnInterstitialStarted;
            _adManager.ShowInterstitialAds();

            _adTimeoutDisposable.SafeDispose();
            // Counts unscaled time, so Time.timeScale does not stretch or stop the timeout.
            _adTimeoutDisposable = Observable.Timer(TimeSpan.FromSeconds(AdTimeout), Scheduler.MainThreadIgnoreTimeScale)
                .Subscribe(l => AdOver());
        }

        private void AdOver()
        {
            // Unhooking first means a late result after a timeout cannot run AdOver a second time.
            _adManager.OnInterstitialResult -= OnInterstitialResult;
            _adManager.OnInterstitialStarted -= OnInterstitialStarted;

            _levelManager.SetPaused(this, false);

            _audioManager.MasterVolume.Value = 1;
            _audioManager.RefreshVolume();

            OnAdOver.SafeInvoke();
            _adTimeoutDisposable.SafeDispose();
        }
    }
}
