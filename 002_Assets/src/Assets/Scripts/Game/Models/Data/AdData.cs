/*
 * Tracks when an ad of each in-game type was last shown and decides whether another may be shown
 * now. Every timestamp starts at construction time. It is set to the current time again by
 * ResetLastWatchedAdTimes, by SetLastWatchedAdTime, and, for AdBlock, AdBomb and Leaderboard,
 * whenever InternetConnection reports a reconnect. CheckAdShowRequirements compares the elapsed
 * time with GameRules limits and asks AdManager whether an interstitial is ready. The three events
 * are only relayed through the Fire methods.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Ads;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Utility;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
	public class AdData
	{
		
		private readonly AdManager _adManager;
		private readonly AudioFadeManager _audioFadeManager;
		private readonly UserDataManager _userDataManager;
		
		/// <summary>
		/// The setter is public, so the dictionary can be replaced and may then lack keys; the
		/// methods below handle a missing key.
		/// </summary>
		public Dictionary<InGameAdTypes, DateTime> LastWatchedAdTimes { get; set; }

		public event Action OnAdBombEncounter;
		public event Action OnAdBombClick;
		public event Action OnAdCellTrigger;

		public AdData(AdManager adManager, AudioFadeManager audioFadeManager, UserDataManager userDataManager, InternetConnection internetConnection)
		{
			_adManager = adManager;
			_audioFadeManager = audioFadeManager;
			_userDataManager = userDataManager;
			Initialize();
			// Kept for the object's lifetime. A reconnect restarts these three timers, adding any
			// missing key, so AdBlock and AdBomb must wait a full frequency period again.
			internetConnection.OnInternetReconnected += () =>
			{
				if (!LastWatchedAdTimes.ContainsKey(InGameAdTypes.AdBlock))
				{
					LastWatchedAdTimes.Add(InGameAdTypes.AdBlock, PliqUtils.CurrentTime);
				}
				else
				{
					LastWatchedAdTimes[InGameAdTypes.AdBlock] = PliqUtils.CurrentTime;
				}
				if (!LastWatchedAdTimes.ContainsKey(InGameAdTypes.AdBomb))
				{
					LastWatchedAdTimes.Add(InGameAdTypes.AdBomb, PliqUtils.CurrentTime);
				}
				else
				{
					LastWatchedAdTimes[InGameAdTypes.AdBomb] = PliqUtils.CurrentTime;
				}
				if (!LastWatchedAdTimes.ContainsKey(InGameAdTypes.Leaderboard))
				{
					LastWatchedAdTimes.Add(InGameAdTypes.Leaderboard, PliqUtils.CurrentTime);
				}
				else
				{
					LastWatchedAdTimes[InGameAdTypes.Leaderboard] = PliqUtils.CurrentTime;
				}
				Debug.Log("[AdData] Reseting Ad timers!");
			};
		}

		/// <summary>
		/// Every enum value gets the current time, so the timed ad types begin on cooldown from
		/// construction.
		/// </summary>
		private void Initialize()
		{
			LastWatchedAdTimes = new Dictionary<InGameAdTypes, DateTime>();
			var inGameAdValues = (InGameAdTypes[])Enum.GetValues(typeof(InGameAdTypes));
			foreach (var inGameAdType in inGameAdValues)
			{
				LastWatchedAdTimes.Add(inGameAdType, PliqUtils.CurrentTime);
			}
		}
		
		public void ResetLastWatchedAdTimes()
		{
			var inGameAdValues = (InGameAdTypes[])Enum.GetValues(typeof(InGameAdTypes));
			foreach (var inGameAdType in inGameAdValues)
			{
				if (LastWatchedAdTimes.ContainsKey(inGameAdType))
				{
					LastWatchedAdTimes[inGameAdType] = PliqUtils.CurrentTime;
				}
			}
		}

		public DateTime GetLastWatchedAdTime(InGameAdTypes inGameAdType)
		{
			if (!LastWatchedAdTimes.ContainsKey(inGameAdType))
			{
				// A type with no entry reports one hour ago, which counts as expired for any limit
				// shorter than 3600 seconds.
				return PliqUtils.CurrentTime.AddHours(-1);
			}
			return LastWatchedAdTimes[inGameAdType];
		}
		
		public void SetLastWatchedAdTime(InGameAdTypes inGameAdType)
		{
			// Unlike CheckAdShowRequirements, this never adds a missing type.
			if (!LastWatchedAdTimes.ContainsKey(inGameAdType))
			{
				return;
			}
			
			LastWatchedAdTimes[inGameAdType] = PliqUtils.CurrentTime;
		}

		public bool CheckAdShowRequirements(InGameAdTypes inGameAdType)
		{
			// Initialize fills every enum value, so this branch is reached only after
			// LastWatchedAdTimes was replaced. The type is then registered and allowed at once.
			if (!LastWatchedAdTimes.ContainsKey(inGameAdType))
			{
				LastWatchedAdTimes.Add(inGameAdType, PliqUtils.CurrentTime);
				return true;
			}

			// Users with NoAdPurchased are refused for every type before any timing check.
			if (_userDataManager.NoAdPurchased())
			{
				var adTypeString = inGameAdType == InGameAdTypes.AdBomb ? "AdBomb" : "AdBlock";
				CreaLogManager.Instance.Log(CreaLogManager.LogLevels.developer, $"Payed user canceled: {adTypeString}");
				return false;
			}

			// Types other than AdBlock and AdBomb stay true. For the timed two, with a limit of 60
			// seconds and a last view 45 seconds ago, 45 > 60 fails, so the result is false even
			// when an interstitial is ready.
			var adCheck = true;
			var lastWatchedAdTime = LastWatchedAdTimes[inGameAdType];
			switch (inGameAdType)
			{
					case InGameAdTypes.AdBlock:
					adCheck = PliqUtils.CurrentTime.Subtract(lastWatchedAdTime).TotalSeconds > GameRules.AdShowFrequency && _adManager.IsInterstitialReady();
					break;
				case InGameAdTypes.AdBomb:
					adCheck = PliqUtils.CurrentTime.Subtract(lastWatchedAdTime).TotalSeconds >  GameRules.AdBombFrequency && _adManager.IsInterstitialReady();
					break;
			}

            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.developer, $"CheckAdShowRequirements status: {adCheck.ToString()} Type {inGameAdType.ToString()} Status {adCheck.ToString()}");
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.developer, "CheckAdShowRequirements time: " + PliqUtils.CurrentTime.Subtract(lastWatchedAdTime).TotalSeconds + " : HasInterstitial => " + _adManager.IsInterstitialReady().ToString());
            
			return adCheck;
		}

		public void FireAdBombEncounter() {
			OnAdBombEncounter.SafeInvoke();
		}
		
		public void FireAdBombClick() {
			OnAdBombClick.SafeInvoke();
		}
		
		public void FireAdCellTrigger() {
			OnAdCellTrigger.SafeInvoke();
		}
		
	}
}
