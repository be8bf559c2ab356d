/*
 * Passes the game's ad requests to a UnityAds wrapper and sends that wrapper's callbacks back out
 * through its own public Action fields. The constructor fixes the profile to UnityAds and runs
 * Init, which creates the wrapper and subscribes private handlers to its events. Each Load, Show
 * and readiness method then switches on the profile, and only the UnityAds branches call into the
 * wrapper. Each handler null-checks its matching Action and invokes it, so callers subscribe here
 * rather than on the wrapper.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Ads { 

public class AdManager
	{
		public AdProfile adProfile;

		/// <summary>
		/// Created once in Init. DisableBanner, HideBanner and both readiness methods use it
		/// without a null check, so they depend on Init having taken the UnityAds branch.
		/// </summary>
		private UnityAds _unitAds;
		private IDisposable _update;

		public bool AutoBannerChange;

		public bool BannerEnabled = true;
		public bool RewardedEnabled = true;
		public bool InterstitialEnabled = true;

		public Action OnBannerLoaded;
		public Action OnBannerStart;
		public Action<string> OnBannerFailedToLoad;

		public Action OnRewardedStarted;
		public Action<RewardedResult> OnRewardedResult;

		public Action OnInterstitialStarted;
		public Action<RewardedResult> OnInterstitialResult;

		public AdManager()
		{
			adProfile = AdProfile.UnityAds;

			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:
					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}

			Init();
		}

		private void Init()
		{
			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:

					if (_unitAds == null)
					{
						_unitAds = new UnityAds();
					}

					RegisterUnityAdsEvents();

					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}
		}

		public void DisableBanner()
		{
			BannerEnabled = false;

			// A call with no arguments binds to the wrapper's parameterless overload, which also
			// clears the wrapper's BannerEnabled. Later LoadBruceBanner and ShowBruceBanner calls
			// then return early inside the wrapper.
			_unitAds.DisableBanner();
		}

		/// <summary>
		/// These only set a flag on this class; IsRewardedReady reads the rewarded one, and no Show
		/// method reads either.
		/// </summary>
		public void DisableRewarded()
		{
			RewardedEnabled = false;
		}

		public void DisableInterstitial()
		{
			InterstitialEnabled = false;
		}

		// Banner
		public void LoadBruceBanner()
		{
			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:

					_unitAds.LoadBanner();

					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// The wrapper waits until a banner is loaded and then waits delay more seconds. For
		/// example, a delay of 3 shows the banner at least 3 s after it becomes ready.
		/// </summary>
		public void ShowBruceBanner(float delay = 0f, float autoChangeDuration = 0f)
		{
			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:

					_unitAds.ShowBanner(delay);

					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Destroy clears the wrapper's disposables, which cancels any pending banner retry
		/// timer.
		/// </summary>
		public void HideBanner()
		{

			// Leaves BannerEnabled set here and in the wrapper, so a later ShowBruceBanner can
			// show the banner again, unlike DisableBanner.
			_unitAds.HideBanner();
			_unitAds.Destroy();
		}

		// Rewarded
		public bool IsRewardedReady()
		{
			// Short-circuits: once DisableRewarded has run, this is false without asking the SDK,
			// even if a rewarded placement is ready.
			return RewardedEnabled && _unitAds.IsRewardedReady();
		}

		public void LoadRewardedAds()
		{
			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:
					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}
		}

		public void ShowRewardedAds(float delay = 0f, float autoChangeDuration = 0f)
		{
			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:

					// Returns at once. The wrapper polls every frame until the placement is ready,
					// waits delay, shows the ad, and reports the outcome later through
					// OnRewardedResult.
					_unitAds.ShowRewarded(delay);

					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}
		}

		// Interstitial
		public bool IsInterstitialReady()
		{
			return _unitAds.IsInterstitialReady();
		}

		public void LoadInterstitialAds()
		{
			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:
					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}
		}

		public void ShowInterstitialAds(float delay = 0f, float autoChangeDuration = 0f)
		{
			switch (adProfile)
			{
				case AdProfile.AdMob:
					break;
				case AdProfile.UnityAds:

					// The wrapper takes no delay here. It polls every half second until the SDK is
					// initialized and the interstitial placement is ready.
					_unitAds.ShowInterstitialAd();

					break;
				case AdProfile.AdmobUnity:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Each relay handler forwards one wrapper event to the field of the same name here and
		/// does nothing when that field has no subscribers.
		/// </summary>
		void OnBannerLoadedHandler()
		{
			if (OnBannerLoaded != null)
			{
				OnBannerLoaded();
			}
		}

		void OnBannerStartHandler()
		{
			if (OnBannerStart != null)
			{
				OnBannerStart();
			}
		}

		private void OnBannerFailedToLoadHandler(string message)
		{
			if (OnBannerFailedToLoad != null)
			{
				OnBannerFailedToLoad(message);
			}
		}

		private void OnRewardedStartedHandler()
		{
			if (OnRewardedStarted != null)
			{
				OnRewardedStarted();
			}
		}

		private void OnRewardedResultHandler(RewardedResult result)
		{
			if (OnRewardedResult != null)
			{
				OnRewardedResult(result);
			}
		}

		private void OnInterstitialStartedHandler()
		{
			CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, "OnInterstitial Start", "AdManager");
			if (OnInterstitialStarted != null)
			{
				OnInterstitialStarted();
			}
		}

		private void OnInterstitialResultHandler(RewardedResult result)
		{
			CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, "OnInterstitial Result " + result, "AdManager");
			if (OnInterstitialResult != null)
			{
				OnInterstitialResult(result);
			}
		}

		/// <summary>
		/// The += combines with any delegates already on the wrapper's fields, so a second call
		/// would deliver each event twice.
		/// </summary>
		private void RegisterUnityAdsEvents()
		{
			if (_unitAds == null)
			{
				return;
			}

			_unitAds.OnBannerLoaded += OnBannerLoadedHandler;
			_unitAds.OnBannerStart += OnBannerStartHandler;
			_unitAds.OnBannerFailedToLoad += OnBannerFailedToLoadHandler;

			_unitAds.OnRewardedStarted += OnRewardedStartedHandler;
			_unitAds.OnRewardedResult += OnRewardedResultHandler;

			_unitAds.OnInterstitialStarted += OnInterstitialStartedHandler;
			_unitAds.OnInterstitialResult += OnInterstitialResultHandler;


		}

		private void UnRegisterUnityAdsEvents()
		{
			if (_unitAds == null)
			{
				return;
			}
			
			if (_unitAds.OnBannerLoaded != null)
			{
				_unitAds.OnBannerLoaded -= OnBannerLoaded;
			}

			if (_unitAds.OnBannerStart != null)
			{
				_unitAds.OnBannerStart += OnBannerStart;
			}

			if (_unitAds.OnBannerFailedToLoad != null)
			{
				_unitAds.OnBannerFailedToLoad += OnBannerFailedToLoad;
			}


		}

		private void OnDestroy()
		{


		}

	}
}
