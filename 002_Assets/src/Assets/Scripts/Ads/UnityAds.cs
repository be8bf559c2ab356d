/*
 * Wraps the Unity Ads Advertisement and Monetization APIs for banner, rewarded and interstitial
 * placements. The constructor picks test mode from ClientEnvironmentController, initializes both
 * SDKs with GameId, places banners at top centre and wires the banner load and error callbacks.
 * Show calls start UniRx coroutines that wait until the SDK reports the placement ready, show it
 * and raise the matching Action. Result callbacks map ShowResult to RewardedResult. A failed
 * banner load schedules a reload after 10 seconds in _disposable, which Destroy clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Monetization;
using Assets.Scripts.Data;
using Assets.Scripts.Game.Controllers.ClientEnvironment;
using ShowResult = UnityEngine.Advertisements.ShowResult;

namespace Assets.Scripts.Ads
{
	public class UnityAds
	{
		public const string GameId = "YOUR_UNITY_ADS_GAME_ID";

		private string _bannerPlacement = "InGameBanner";
		private string _interstitialPlacement = "InGameInterstitial";
		private string _rewardedPlacement = "InGameRewarded";
		private bool _testMode = true;
		private bool _loadAdsOnDefault = false;

		public bool LoadBannerOnStart = true;
		/// <summary>
		/// Read by LoadBanner and ShowBanner. Once a DisableBanner overload sets it false, nothing
		/// in this class sets it back, and the 10-second retries stop because they go through
		/// LoadBanner.
		/// </summary>
		public bool BannerEnabled = true;
		public bool RewardedEnabled = true;
		public bool InterstitialEnabled = true;

		public Action OnBannerLoaded;
		public Action<string> OnBannerFailedToLoad;
		public Action OnBannerStart;

		public Action OnRewardedStarted;
		public Action<RewardedResult> OnRewardedResult;

		public Action OnInterstitialStarted;
		public Action<RewardedResult> OnInterstitialResult;


		public Action MonetizationNotSupported;

		private BannerLoadOptions bannerLoadOptions;

		private CompositeDisposable _disposable;

		public UnityAds()
		{
			Init();
		}

		private void Init()
		{
			// Test mode is off only when ActivateTestAds is false and the environment is
			// Production. For example, ActivateTestAds false in any other environment still gives
			// true.
			if (ClientEnvironmentController.Instance.ActivateTestAds)
			{
				_testMode = true;
			}
			else
			{
				if (ClientEnvironmentController.Instance.ClientEnvironment == ClientEnvironments.Production)
				{
					_testMode = false;
				}
				else
				{
					_testMode = true;
				}
			}

			if (Monetization.isSupported)
			{
				Monetization.Initialize(GameId, _testMode);
			}
			else
			{
				// Returning here or below leaves bannerLoadOptions and _disposable null and skips
				// the banner position setup.
				if (MonetizationNotSupported != null)
				{
					MonetizationNotSupported();
				}
				return;
			}

			// Initialize the Ads service:
			if (Advertisement.isSupported)
			{
				Advertisement.Initialize(GameId, _testMode);
			}
			else
			{
				if (MonetizationNotSupported != null)
				{
					MonetizationNotSupported();
				}
				return;
			}

			Debug.Log("Unity Ads initialized: " + Advertisement.isInitialized);
			Debug.Log("Monetization initialized: " + Monetization.isInitialized);

			Debug.Log("Unity Ads is supported: " + Advertisement.isSupported);
			Debug.Log("Unity Ads test mode enabled: " + _testMode);

			Advertisement.Banner.SetPosition(BannerPosition.TOP_CENTER);

			bannerLoadOptions = new BannerLoadOptions();
			bannerLoadOptions.loadCallback += BannerLoadCallback;
			bannerLoadOptions.errorCallback += BannerErrorCallback;

			_disposable = new CompositeDisposable();
		}

		public void LoadBanner()
		{

			if (!BannerEnabled)
			{
				return;
			}

			Advertisement.Banner.Load(_bannerPlacement, bannerLoadOptions);
		}

		public void ShowBanner(float delay = 0f)
		{
			if (!BannerEnabled)
			{
				return;
			}

			if (!Advertisement.isInitialized)
			{
				Debug.Log("UnityAds not initialized");
			}

			// The subscription is not kept. Calling ShowBanner again while one wait is running
			// starts a second, independent wait.
			Observable.FromCoroutine(() => ShowBannerWhenReady(delay)).Subscribe();
		}

		private IEnumerator ShowBannerWhenReady(float delay)
		{
			Debug.Log("UnityAds Banner ShowBannerWhenReady");

			// Starts a load only if none is ready. The loop then polls every 0.5 s, and any delay
			// counts from the first poll that finds a loaded banner.
			if (!IsBannerReady())
			{
				LoadBanner();
			}
			while (!IsBannerReady())
			{
				yield return new WaitForSeconds(0.5f);
			}
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}

			// Create a new BannerOptions instance:
			BannerOptions bannerOptions = new BannerOptions();

			// Set a display callback to access the display timings:
			bannerOptions.showCallback = BannerShowCallback;

			// Set a hide callback to access the display timings:
			bannerOptions.hideCallback = BannerHideCallback;

			Advertisement.Banner.Show(_bannerPlacement, bannerOptions);

			// Raises OnBannerStart as soon as Show is requested. BannerShowCallback, called by the
			// SDK through bannerOptions, raises the same event.
			BannerStartCallback();
		}

		void BannerShowCallback()
		{
			Debug.Log("Banner show");

			if (OnBannerStart != null)
			{
				OnBannerStart();
			}
		}

		void BannerHideCallback()
		{
			Debug.Log("Banner hided");
		}

		public void DisableBanner(bool destroy = false)
		{
			BannerEnabled = false;
			Advertisement.Banner.Hide(false);

			Debug.Log("UnityAds banner hided");
		}

		public void HideBanner(bool destroy = false)
		{
			Advertisement.Banner.Hide(false);

			Debug.Log("UnityAds banner hided");
		}

		public void DisableBanner()
		{
			BannerEnabled = false;
			Advertisement.Banner.Hide();
		}

		void BannerErrorCallback(string message)
		{
			Debug.LogWarning("UnityAds GameId: " + GameId);
			Debug.LogWarning("UnityAds Banner error: " + message);
			// Each failure schedules one reload 10 s later, and a reload that fails again lands
			// back here. Retries therefore repeat every 10 s until a load succeeds, BannerEnabled
			// goes false or Destroy clears _disposable.
			Observable.Timer(TimeSpan.FromSeconds(10)).Subscribe(x => 
			{
				LoadBanner();
			})
				.AddTo(_disposable);

			if (!Advertisement.isInitialized)
			{
				if (Advertisement.isSupported)
				{
					Advertisement.Initialize(GameId, _testMode);
				}
			}

			if (!Monetization.isInitialized)
			{
				if (Monetization.isSupported)
				{
					Monetization.Initialize(GameId, _testMode);
				}
			}

			message += " GameId:" + GameId;

			if (OnBannerFailedToLoad != null)
			{
				OnBannerFailedToLoad(message);
			}
		}

		private void BannerLoadCallback()
		{
			Debug.Log("UnityAds Banner Load");

			if (OnBannerLoaded != null)
			{
				OnBannerLoaded();
			}
		}

		private void BannerStartCallback()
		{
			Debug.Log("UnityAds Banner Opening");

			if (OnBannerStart != null)
			{
				OnBannerStart();
			}
		}

		public bool IsRewardedReady()
		{
			return Advertisement.IsReady(_rewardedPlacement);
		}

		public void ShowRewarded(float delay = 0f)
		{
			Observable.FromCoroutine(() => WaitForRewardedAd(delay)).Subscribe();
		}

		private IEnumerator WaitForRewardedAd(float delay)
		{
			// The pause coroutine starts before the readiness wait, so time and audio stop while
			// the placement may still be loading.
			Observable.FromCoroutine(() => WaitForAdEditor()).Subscribe();

			Debug.Log("Rewarded Ad Started");

			// Wait and check if the Ad can be show
			while (!Advertisement.IsReady(_rewardedPlacement))
			{
				yield return null;
			}

			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}

			Advertisement.Show(_rewardedPlacement, new ShowOptions() { resultCallback = OnRewardedResultCallback });

			if (OnRewardedStarted != null)
			{
				OnRewardedStarted();
			}
		}

		private void OnRewardedResultCallback(ShowResult result)
		{
			Debug.Log("Rewarded video result:" + result);
			if (result == ShowResult.Finished)
			{
				Debug.Log("Video completed - Offer a reward to the player");
			}
			else if (result == ShowResult.Skipped)
			{
				Debug.Log("Video was skipped - Do NOT reward the player");

			}
			else if (result == ShowResult.Failed)
			{
				Debug.Log("Video failed to show");
			}

			if (OnRewardedResult != null)
			{
				// Exactly one check matches a given result: Failed maps to Error, Skipped to
				// Skipped and Finished to Finnished. Interstitial results use the same mapping.
				if (result == ShowResult.Failed)
				{
					OnRewardedResult(RewardedResult.Error);
				}

				if (result == ShowResult.Skipped)
				{
					OnRewardedResult(RewardedResult.Skipped);
				}

				if (result == ShowResult.Finished)
				{
					OnRewardedResult(RewardedResult.Finnished);
				}
			}

		}

		public bool IsInterstitialReady()
		{
			return Advertisement.IsReady(_interstitialPlacement);
		}

		public void ShowInterstitialAd()
		{
			Observable.FromCoroutine(() => WaitForInterstitialAd()).Subscribe();
		}

		private IEnumerator WaitForInterstitialAd()
		{
			Debug.Log("Interstitial Ad Starting");

			Observable.FromCoroutine(() => WaitForAdEditor()).Subscribe();

			Debug.Log("Interstitial is Ready: " + Advertisement.IsReady());
			while (!Advertisement.isInitialized || !Advertisement.IsReady(_interstitialPlacement))
			{
				yield return new WaitForSeconds(0.5f);
			}

			// Set up options to notify the SDK of show events:
			var options = new ShowOptions { resultCallback = OnInterstitialResultCallback };

			Debug.Log("Interstitial stating.");
			Advertisement.Show(_interstitialPlacement, options);

			if (OnInterstitialStarted != null)
			{
				OnInterstitialStarted();
			}
		}

		void OnInterstitialResultCallback(ShowResult result)
		{
			if (result == ShowResult.Finished)
			{
				Debug.Log("Interstitial Video completed - Offer a reward to the player");
			}
			else if (result == ShowResult.Skipped)
			{
				Debug.LogWarning("Interstitial Video was skipped - Do NOT reward the player");

			}
			else if (result == ShowResult.Failed)
			{
				Debug.LogError("Interstitial Video failed to show");
			}

			if (OnInterstitialResult != null)
			{
				if (result == ShowResult.Failed)
				{
					OnInterstitialResult(RewardedResult.Error);
				}

				if (result == ShowResult.Skipped)
				{
					OnInterstitialResult(RewardedResult.Skipped);
				}

				if (result == ShowResult.Finished)
				{
					OnInterstitialResult(RewardedResult.Finnished);
				}
			}
		}

		public void Destroy()
		{
			// Null where the ad service is unsupported (Init returned early). Cleared, not disposed,
			// so a banner shown again can still schedule its retries.
			if (_disposable != null)
			{
				_disposable.Clear();
			}
		}

		public bool IsBannerReady()
		{
			if (!Advertisement.isInitialized)
			{
				Debug.Log("UnityAds not initialized");
				return false;
			}
			else if (!Advertisement.Banner.isLoaded)
			{
				// Requires both an initialized SDK and a loaded banner. ShowBannerWhenReady keeps
				// polling until this is true.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Used by both the rewarded and interstitial waits. It sets Time.timeScale to 0 and pauses
		/// AudioListener, yields one frame, then waits while Advertisement.isShowing is true. If no
		/// ad is showing after that frame, play resumes at once.
		/// </summary>
		private IEnumerator WaitForAdEditor()
		{
			// Stop the game
			var currentTimescale = Time.timeScale;
			Time.timeScale = 0;
			AudioListener.pause = true;

			yield return null;

			while (Advertisement.isShowing)
			{
				yield return null;
			}

			// Resume the game
			AudioListener.pause = false;
			// A positive saved scale is restored and anything else becomes 1. For example, 0.5
			// comes back as 0.5, while a saved 0 becomes 1.
			if (currentTimescale > 0)
			{
				Time.timeScale = currentTimescale;
			}
			else
			{
				Time.timeScale = 1;
			}
		}

	}
}
