/*
 * Positions the game UI under the top banner: it listens to user data and purchase events and to
 * the ad manager's banner events, then moves this RectTransform's top edge down. When the ad
 * manager reports a banner start, the offset matches a density-scaled banner height. On a load
 * failure, an offline image with a random serialized text is shown instead, sized from the
 * sprite's aspect, and its text is pulsed on a timer. When the no-ads check passes, or a purchase
 * completes, the offset is reset and the offline image is hidden.
 */
using System;
using Assets.Plugins.Raldadex.CreaAd;
using Assets.Plugins.Raldadex.CreaAd.Util;
using Assets.Scripts.Ads;
using Assets.Scripts.Helpers.Display;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class BannerAdAdapterView : MonoBehaviour
    {
        /// <summary>
        /// Reference canvas height used to turn screen pixels into canvas units by multiplying by
        /// CanvasHeight / Screen.height.
        /// </summary>
        private const float CanvasHeight = 1920;

        [SerializeField] private string[] _offlineBannerContents;
        public Image OfflineAdImage;
        public Sprite OfflineAdSpritePhone;
        public Sprite OfflineAdSpriteTablet;

        private CompositeDisposable _disposables;
        
        private UserDataManager _userDataManager;
        private AdManager _adManager;
        private IDisposable _offlineBannerTextPulseAnimation;
        
        private RectTransform RectTransform => (RectTransform) transform;

        [Inject]
        public void Initialize(UserDataManager userDataManager, AdManager adManager)
        {
            _disposables = new CompositeDisposable();
            _adManager = adManager;
            _userDataManager = userDataManager;
            
            // Removing each handler before adding it keeps a repeated Initialize from subscribing
            // the same handler twice.
            _userDataManager.UserDataLoaded -= UserDataLoaded;
            _userDataManager.UserDataLoaded += UserDataLoaded;
            _userDataManager.PurchaseCompleted -= PurchaseCompleted;
            _userDataManager.PurchaseCompleted += PurchaseCompleted;

            _adManager.OnBannerLoaded -= OnBannerLoaded;
            _adManager.OnBannerStart -= OnBannerStart;
            _adManager.OnBannerFailedToLoad -= OnBannerFailedToLoad;
            
            _adManager.OnBannerLoaded += OnBannerLoaded;
            _adManager.OnBannerStart += OnBannerStart;
            _adManager.OnBannerFailedToLoad += OnBannerFailedToLoad;

            // Applies the no-ads state at once if user data is already loaded, since
            // UserDataLoaded may have fired before this view was injected.
            if (_userDataManager.UserData != null && _userDataManager.NoAdPurchased())
            {
                RectTransform.offsetMax = new Vector2(0f, 0f);
                OfflineAdImage.gameObject.SetActive(false);
                _adManager.DisableBanner();
                _adManager.DisableRewarded();
                Debug.Log("Banner hided");
            }
        }

        void Start()
        {
            _adManager.adProfile = AdProfile.UnityAds;
            // Requests the banner once at start, after the ad profile is set; later layout comes
            // from the banner events.
            _adManager.ShowBruceBanner(0, 120);
        }

        private void OnBannerLoaded()
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, "On Banner Loaded", "BannerAdAdapterView");
        }

        private void OnBannerStart()
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, "On Banner Opening", "BannerAdAdapterView");
            // The "admob" id selects the branch in Refresh that reserves room for the live banner.
            Refresh("admob");
        }

        private void OnBannerFailedToLoad(string msg)
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, "On Banner Failed to Load " + msg, "BannerAdAdapterView");
            // An empty id sends Refresh to the offline-image branch.
            Refresh("");
        }

        void OnDestroy()
        {
            if (_disposables != null && !_disposables.IsDisposed)
            {
                _disposables.Dispose();
            }
            
            // Also stops the repeating text pulse started in Refresh.
            _offlineBannerTextPulseAnimation.SafeDispose();

            _userDataManager.PurchaseCompleted -= PurchaseCompleted;
            _userDataManager.UserDataLoaded -= UserDataLoaded;
            _adManager.OnBannerLoaded -= OnBannerLoaded;
            _adManager.OnBannerStart -= OnBannerStart;
            _adManager.OnBannerFailedToLoad -= OnBannerFailedToLoad;
        }

        private void UserDataLoaded(bool status)
        {
            if (_userDataManager.UserData != null && _userDataManager.NoAdPurchased())
            {
                RectTransform.offsetMax = new Vector2(0f, 0f);
                OfflineAdImage.gameObject.SetActive(false);
                _adManager.DisableBanner();
                _adManager.DisableRewarded();
                Debug.Log("Banner hided");
            }
        }

        private void PurchaseCompleted(bool status)
        {
            // Resets the top offset and hides the offline image whatever status is passed.
            RectTransform.offsetMax = new Vector2(0f, 0f);
            OfflineAdImage.gameObject.SetActive(false);
        }

        public float GetBannerHeight()
        {
            // Converts 50 density-independent units to pixels and rounds them; at 320 dpi this
            // gives 100.
            return Mathf.RoundToInt(50 * Screen.dpi / 160);
        }


        private void Refresh(string providerId)
        {

            if (_userDataManager.NoAdPurchased())
            {
                OfflineAdImage.gameObject.SetActive(false);
                return;
            }
            
            OfflineAdImage.gameObject.SetActive(false);
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, "Refresh => " + providerId, "BannerAdAdaptorView");
            
            if (providerId == "admob")
            {
                // Shifts the top edge by the notch height plus the banner height in canvas units;
                // for example, 150 px on a 2400 px screen with no notch gives 150 × 1920 / 2400 =
                // 120, so offsetMax.y is -120.
                RectTransform.offsetMax = new Vector2(0, -NotchAdaptor.GetNotchHeight(CanvasHeight) - GetBannerHeight() * (CanvasHeight / Screen.height));
            }
            else
            {
                
                if (_userDataManager == null || !_userDataManager.NoAdPurchased())
                {
                    var sprite = CreaAdUtil.IsTablet() ? OfflineAdSpriteTablet : OfflineAdSpritePhone;
                    
                    var adContentText = OfflineAdImage.GetComponentInChildren<Text>();
                    // Picks one of the serialized texts; the array must not be empty.
                    var randomBannerIndex = UnityEngine.Random.Range(0, _offlineBannerContents.Length);
                    // Turns literal backslash-n pairs from the serialized strings into real line
                    // breaks.
                    adContentText.text = _offlineBannerContents[randomBannerIndex].Replace("\\n","\n");
                    
                    var offlineAdRT = OfflineAdImage.rectTransform;

                    // Image height in canvas units keeps the sprite's aspect across the full
                    // width; for example, a 1080 × 1920 screen and a 1080 × 180 sprite give 180.
                    var rectHeight = Screen.width * (CanvasHeight/Screen.height) *(sprite.rect.height/sprite.rect.width);
                    
                    // Disposes the earlier pulse subscription before starting another, so repeated
                    // failures do not stack pulses.
                    _offlineBannerTextPulseAnimation.SafeDispose();
                    // Fires every ten seconds for as long as the subscription lives.
                    _offlineBannerTextPulseAnimation = Observable.Repeat(Observable.Timer(TimeSpan.FromSeconds(10.0f))).SubscribeOn(Scheduler.MainThread).Subscribe(_ => {
                        OfflineBannerPulseAnimation(adContentText.transform);
                    });

                    var notchHeight = NotchAdaptor.GetNotchHeight(CanvasHeight);
                    
                    OfflineAdImage.gameObject.SetActive(true);
                    // Anchors the image to the top edge across the full width, just below the
                    // notch, then moves this view's top below the image.
                    offlineAdRT.anchorMin = new Vector2(0, 1);
                    offlineAdRT.anchorMax = new Vector2(1, 1);
                    offlineAdRT.offsetMax = new Vector2(0, -notchHeight);
                    offlineAdRT.offsetMin = new Vector2(0, -rectHeight - notchHeight);
                    RectTransform.offsetMax = new Vector2(0, -rectHeight - notchHeight);
                    CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, offlineAdRT.offsetMax + " : " + offlineAdRT.offsetMin, "Banner Ad Adaptor");
                }
                    
                
                
            }
        }

        private void OfflineBannerPulseAnimation(Transform offlineBannerText)
        {
            // Scales the text up to 1.2 over half a second, then back to normal size over another
            // half second.
            offlineBannerText.DOScale(Vector3.one * 1.2f, 0.5f).OnComplete(() =>
            {
                offlineBannerText.DOScale(Vector3.one, 0.5f);
            });
        }
    }
}
