// Stand-in for UnityEngine.Advertisements 3.x (ad service): ready after Initialize, Show completes on the next frame
// (Finished), banners load and show at once; every show is recorded in Advertisement.Shows as "placement: result".
// A device without the service: ADS_UNSUPPORTED=1 in the environment makes isSupported false, as in Monetization.
// State is dropped when the engine is reset (EngineLoop.Reset).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public enum BannerPosition
    {
        TOP_LEFT,
        TOP_CENTER,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_CENTER,
        BOTTOM_RIGHT,
        CENTER
    }

    public class BannerLoadOptions
    {
        public delegate void LoadCallback();
        public delegate void ErrorCallback(string message);

        public LoadCallback loadCallback { get; set; }
        public ErrorCallback errorCallback { get; set; }
    }

    public class BannerOptions
    {
        public delegate void BannerCallback();

        public BannerCallback showCallback { get; set; }
        public BannerCallback hideCallback { get; set; }
    }

    public static class Advertisement
    {
        private static GameObject _session;
        private static bool _initialized;

        public static readonly List<string> Shows = new List<string>();

        public static bool isSupported => System.Environment.GetEnvironmentVariable("ADS_UNSUPPORTED") != "1";
        public static bool isInitialized { get { Sync(); return _initialized; } }
        /// <summary>
        /// Always false here; in Unity Ads it is true while an ad is on screen.
        /// </summary>
        public static bool isShowing => false;

        /// <summary>
        /// gameId and testMode are ignored here; Unity Ads uses them to reach the ad service.
        /// </summary>
        public static void Initialize(string gameId, bool testMode)
        {
            Sync();
            _initialized = true;
        }

        public static bool IsReady() => IsReady(null);

        /// <summary>
        /// placementId is ignored, so every placement is ready once initialized, unlike Unity Ads,
        /// which reports each placement on its own.
        /// </summary>
        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Shows.Add(placementId + ": " + result);
            // The ad closes on the next frame, after the caller has seen it start.
            UniRx.Observable.NextFrame().Subscribe(_ => showOptions?.resultCallback?.Invoke(result));
        }

        public static class Banner
        {
            private static bool _loaded;
            private static BannerOptions _shown;

            public static bool isLoaded { get { Sync(); return _loaded; } }

            /// <summary>
            /// Empty here, so the position is ignored; Unity Ads places the banner there.
            /// </summary>
            public static void SetPosition(BannerPosition bannerPosition) { }

            public static void Load(string placementId, BannerLoadOptions options)
            {
                if (!IsReady(placementId))
                {
                    options?.errorCallback?.Invoke("Banner placement " + placementId + " is not ready");
                    return;
                }
                _loaded = true;
                options?.loadCallback?.Invoke();
            }

            public static void Show(string placementId, BannerOptions options)
            {
                if (!isLoaded) return;
                Shows.Add(placementId + ": banner shown");
                _shown = options;
                options?.showCallback?.Invoke();
            }

            public static void Hide(bool destroy = false)
            {
                var shown = _shown;
                _shown = null;
                if (destroy) _loaded = false;
                shown?.hideCallback?.Invoke();
            }

            internal static void Reset()
            {
                _loaded = false;
                _shown = null;
            }
        }

        private static void Sync()
        {
            if (_session != null) return;
            if (!ReferenceEquals(_session, null))
            {
                _initialized = false;
                Shows.Clear();
                Banner.Reset();
            }
            _session = new GameObject("[UnityAds]");
            Object.DontDestroyOnLoad(_session);
        }
    }
}
