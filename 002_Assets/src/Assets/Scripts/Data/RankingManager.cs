/*
 * Keeps three leaderboards (global, Facebook friends and local) in memory, with JSON copies in
 * PlayerPrefs, and asks the server for a list only when that list's stored timestamp is more than
 * rankingUpdateFrequency minutes old. Construction restores the stored copies and attaches
 * handlers for reconnect, login and user-data events. The public Get calls then either answer from
 * the cached list or send a request. The response handler sorts the result by score, stores it,
 * publishes a DownloadAvatars message, saves it with a fresh timestamp and calls back.
 * UpdateUserInGlobalRankings merges the player's own name and score into a list in place and
 * renumbers ranks, so callers holding that list see the change. The CreateDefault methods fill
 * lists with fixed entries ranked by score.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Helpers.Request;
using Assets.Scripts.Helpers.Request.Ranking;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Utility;
using Assets.Scripts.Social;
using Boomlagoon.JSON;
using UnityEngine;
using Zenject;
using LitJson;
using Assets.Plugins.Raldadex.CreaBestHTTP.Model;
using UniRx;

namespace Assets.Scripts.Data
{
	/// <summary>
	/// Built by Zenject through the injected constructor. All state lives in the three list fields
	/// and in PlayerPrefs keys, which are written as literal strings and must be spelled
	/// identically on every read and write.
	/// </summary>
	public class RankingManager
	{
		/// <summary>
		/// Raised only after a successful server fetch of the global list: after the list is stored
		/// and avatars are requested, and before it is saved. Being static, its handlers are shared
		/// by every instance and stay attached until removed.
		/// </summary>
		public static event Action GlobalRankingLoaded;

		/// <summary>
		/// Raised after every successful Facebook fetch, even when the server list was empty and
		/// the previous list was kept.
		/// </summary>
		public static event Action FacebookRankingLoaded;

		public static event Action LocalRankingLoaded;

		public readonly Dictionary<RankingTypes, string> DefaultLocalRankingDatas = new Dictionary<RankingTypes, string>();

		private readonly SocialController _socialController;

		private readonly GameConfigManager _gameConfigManager;

		private readonly UserDataManager _userDataManager;

		private readonly DataController _dataController;

		private readonly PlayerPrefsManager _playerPrefsManager;

		private readonly InternetConnection _internetController;

		/// <summary>
		/// Each list is kept sorted by descending generalScore. The same list objects are handed to
		/// callbacks and rewritten in place by UpdateUserInGlobalRankings, so a list a caller
		/// received earlier can later change order and gain the player's entry.
		/// </summary>
		private List<Data.Dto.Ranking> _localRankingList;

		private List<Data.Dto.Ranking> _globalRankingList;

		private List<Data.Dto.Ranking> _facebookRankingList;

		private FacebookFriendsAvatarController _friendsAvatarController;

		/// <summary>
		/// Initialize runs before the UserDataLoaded handler is attached, so the stored lists are
		/// already restored, and the reconnect, login and friends handlers already registered, when
		/// the player is first merged in.
		/// </summary>
		[Inject]
		public RankingManager(
			GameConfigManager gameConfigManager, 
			DataController dataController,
			UserDataManager userDataManager,
			SocialController socialController, 
			PlayerPrefsManager playerPrefsManager,
			FacebookFriendsAvatarController friendsAvatarController, 
			InternetConnection internetController)
		{
			_gameConfigManager = gameConfigManager;
			_dataController = dataController;
			_userDataManager = userDataManager;
			_socialController = socialController;
			_playerPrefsManager = playerPrefsManager;
			_internetController = internetController;
			_friendsAvatarController = friendsAvatarController;
			Initialize();
			_userDataManager.UserDataLoaded += UserDataManagerOnUserDataLoaded;
		}

		/// <summary>
		/// The status flag is ignored; every load merges the player into all three lists. A list
		/// that is still null because no copy was stored is skipped by the null guard in
		/// UpdateUserInGlobalRankings.
		/// </summary>
		private void UserDataManagerOnUserDataLoaded(bool status)
		{
			UpdateUserInGlobalRankings(RankingTypes.Local, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);
			UpdateUserInGlobalRankings(RankingTypes.Global, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);
			UpdateUserInGlobalRankings(RankingTypes.GlobalFacebook, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);
		}

		/// <summary>
		/// Handlers are attached before the stored lists are read. Neither step talks to the
		/// server.
		/// </summary>
		private void Initialize()
		{
			CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Initializing Ranking Manager", "RankingManager");

			RegisterEvents();
		    LoadOfflineRankingData();
		}
		/// <summary>
		/// Builds an entry for the current player from user data. The two zeros fill the positions
		/// that UpdateUserInGlobalRankings fills with the rank and the star count, and the last
		/// argument is empty as in every other construction here.
		/// </summary>
		private Data.Dto.Ranking CreateDefaultGlobalRankingDataForUser()
		{
			var user = _userDataManager.GetUserData();
			Data.Dto.Ranking r = new Data.Dto.Ranking(user.userId, user.facebookUserId, user.userName, user.userCountryCode, user.userProgress.highScore, 0, 0, "");
			return r;
		}

	    /// <summary>
	    /// Restores all three lists from PlayerPrefs without any network call. Afterwards the
	    /// global and Facebook fields stay null when nothing was stored, while the local field
	    /// always holds a list, possibly empty.
	    /// </summary>
	    private void LoadOfflineRankingData()
	    {
	        LoadOfflineGlobalRankingData();
	        LoadOfflineLocalRankingData(RankingTypes.Local);
	        LoadOfflineFacebookRankingData();
	    }

	    /// <summary>
	    /// Reads the stored JSON only if the key exists, deserializes it with LitJson and re-sorts
	    /// it by score. With no key, the field keeps its current value.
	    /// </summary>
	    private void LoadOfflineGlobalRankingData()
	    {
	        if (PlayerPrefs.HasKey("GlobalRanking_{0}"))
	        {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("Loading Prefs Global Ranking Data."), "RankingManager");

                List<Data.Dto.Ranking> prefsData = JsonMapper.ToObject<List<Data.Dto.Ranking>>(PlayerPrefs.GetString("GlobalRanking_{0}"));

                _globalRankingList = this.SortRankingList(true, prefsData);
            }
	    }
	    /// <summary>
	    /// Works like the global loader but on the Facebook key. With no stored copy, the field
	    /// stays as it was, which is null right after construction.
	    /// </summary>
	    private void LoadOfflineFacebookRankingData()
	    {
	        if (PlayerPrefs.HasKey("FacebookRanking"))
	        {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("Loading Prefs Facebook Ranking Data."), "RankingManager");

                List<Data.Dto.Ranking> prefsData = JsonMapper.ToObject<List<Data.Dto.Ranking>>(PlayerPrefs.GetString("FacebookRanking"));

                _facebookRankingList = this.SortRankingList(true, prefsData);
            }
	    }

        /// <summary>
        /// Unlike the global and Facebook loaders, this always assigns the field. With no stored
        /// key it becomes an empty list, so later code that tests the local list for null finds a
        /// list.
        /// </summary>
        private void LoadOfflineLocalRankingData(RankingTypes rankingType)
        {
            List<Data.Dto.Ranking> prefsData = new List<Data.Dto.Ranking>();

            if (PlayerPrefs.HasKey("LocalRanking_{0}"))
	        {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("Loading Prefs Local Ranking Data."), "RankingManager");

                List<Data.Dto.Ranking> localPrefsData = JsonMapper.ToObject<List<Data.Dto.Ranking>>(PlayerPrefs.GetString("LocalRanking_{0}"));

                prefsData = this.SortRankingList(true, localPrefsData);
            }

	        _localRankingList = prefsData;
        }
        /// <summary>
        /// Gets the global ranking.
        /// </summary>
        /// <param name="actionToInvoke">Action to invoke.</param>
        public void GetGlobalRanking(Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
		{
		    // Convenience overload fixed to the global type with no friend ids.
		    GetGlobalRanking(RankingTypes.Global, null, actionToInvoke);
		}
		
		/// <summary>
		/// Gets the facebook ranking.
		/// </summary>
		/// <param name="actionToInvoke">Action to invoke.</param>
		public void GetFacebookRanking(Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
		{
		    // Convenience overload fixed to the Facebook-friends type; the friend ids are gathered
		    // inside the three-argument overload.
		    GetFacebookRanking(RankingTypes.GlobalFacebook, null, actionToInvoke);
		}

        /// <summary>
        /// Gets the global ranking.
        /// </summary>
        public void GetGlobalRanking(RankingTypes rankingTypes, List<string> fbFriendIds = null, Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
        {
            // When the stored timestamp is recent enough, this answers from memory after merging
            // the player into the list. Otherwise it goes to the server, and the callback runs
            // from the response handler once the request completes.
            if (!CheckGlobalRankingShouldRequest(rankingTypes))
            {
                // isLoaded tells the caller whether a stored copy exists. The list itself is null
                // when nothing was ever stored, and the merge below then returns without changes.
                bool isLoaded = PlayerPrefs.HasKey("GlobalRanking_{0}");

                UpdateUserInGlobalRankings(rankingTypes, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);

                actionToInvoke.SafeInvoke(rankingTypes, isLoaded, _globalRankingList);
            }
            else
            {
                RequestGlobalRanking(rankingTypes, null, actionToInvoke);
            }
        }

        /// <summary>
        /// Gets the facebook ranking.
        /// </summary>
        public void GetFacebookRanking(RankingTypes rankingTypes, List<string> fbFriendIds = null, Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
        {
            // Acts only for Facebook users; for anyone else, and for a Facebook user who is not
            // logged in, the callback is never invoked. When logged out, the stored copy, if any,
            // is loaded, sorted and sent for avatar download. When logged in, friend ids are
            // gathered and the list is served from memory, requested, or reloaded from storage
            // when no friend plays.
            if (_userDataManager.IsFacebookUser())
            {
                if (!_socialController.IsLoggedIn)
                {
                    // fb is not login -> load prefs facebook data
                    if (PlayerPrefs.HasKey("FacebookRanking"))
                    {
                        var fbPrefsDataString = PlayerPrefs.GetString("FacebookRanking").ToString();

                        List<Data.Dto.Ranking> prefsData = JsonMapper.ToObject<List<Data.Dto.Ranking>>(fbPrefsDataString);

                        _facebookRankingList = this.SortRankingList(true, prefsData);

                        // DownloadAvatars goes out through the UniRx MessageBroker to any
                        // subscriber. Here it is published each time a list is replaced.
                        DownloadAvatars downloadAvatars = new DownloadAvatars
                        {
                            RankingList = _facebookRankingList
                        };
                        MessageBroker.Default.Publish(downloadAvatars);
                    }
                }
                else
                {
                    if (fbFriendIds == null)
                    {
                        fbFriendIds = new List<string>();
                    }

                    // Friend ids are appended to the list passed in, so a caller-supplied list
                    // grows and duplicates are not filtered. Example: a caller passes one id and
                    // two friends play, which gives three ids.
                    foreach (KeyValuePair<string, FacebookFriendData> userId in _socialController.FacebookFriendsWhoPlayGameList)
                    {
                        fbFriendIds.Add(userId.Value.FacebookId.ToString());
                    }

                    // With at least one id, the freshness check decides between memory and the
                    // server. With none, there is nothing to ask the server for, so the stored
                    // copy is used.
                    if (fbFriendIds.Count > 0)
                    {
                        if(!CheckGlobalRankingShouldRequest(rankingTypes))
                        {
                            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Get Facebook Ranking from Prefs", "RankingManager");

                            bool isLoaded = PlayerPrefs.HasKey("FacebookRanking");
                            
                            // The callback gets the list before the player is merged. The merge
                            // then rewrites that same list object in place, so the caller's
                            // reference reflects it right after the callback returns.
                            actionToInvoke.SafeInvoke(rankingTypes, isLoaded, _facebookRankingList);
                            UpdateUserInGlobalRankings(rankingTypes, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);
                        }
                        else
                        {
                            RequestGlobalRanking(rankingTypes, fbFriendIds, actionToInvoke);
                        }
                    }
                    else
                    {
                        if (PlayerPrefs.HasKey("FacebookRanking"))
                        {
                            var fbPrefsDataString = PlayerPrefs.GetString("FacebookRanking").ToString();
                            List<Data.Dto.Ranking> prefsData = JsonMapper.ToObject<List<Data.Dto.Ranking>>(fbPrefsDataString);
                            _facebookRankingList = this.SortRankingList(true, prefsData);
                            DownloadAvatars downloadAvatars = new DownloadAvatars
                            {
                                RankingList = _facebookRankingList
                            };
                            MessageBroker.Default.Publish(downloadAvatars);
                        }
                        // Reports true even when no stored copy existed; in that case the list
                        // passed is whatever the field held, possibly null.
                        actionToInvoke.SafeInvoke(rankingTypes, true, _facebookRankingList);

                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the ranking should be requested again, based on the configured update frequency.
        /// </summary>
        /// <returns><c>true</c>, if global ranking has been shown for a while, <c>false</c> otherwise.</returns>
        private bool CheckGlobalRankingShouldRequest(RankingTypes rankingType)
        {
            // Returns true when more minutes than rankingUpdateFrequency have passed since the
            // stored time. Facebook has its own key; every other type, Local included, falls to
            // the default branch and the global key. Example: with a frequency of 15, a stored
            // time 10 minutes ago gives 10 > 15, which is false, so the cache is used; 20 minutes
            // ago gives true and a request.
            var frequency = _gameConfigManager.gameConfig.rankingUpdateFrequency;

            double minutes = 0.0f;

            switch (rankingType)
            {
                default:
                    // The first check ever seeds the key with a time one day before
                    // PliqUtils.CurrentTime. That first check therefore requests from the server
                    // whenever the frequency is below 1440 minutes. This method writes to
                    // PlayerPrefs as well as reading it.
                    if (!PlayerPrefs.HasKey("GlobalRanking_LastShowTime_{0}"))
                    {
                        PlayerPrefs.SetString("GlobalRanking_LastShowTime_{0}", PliqUtils.CurrentTime.AddDays(-1).ToString(CultureInfo.InvariantCulture));
                    }

                    // The timestamp is written and read back in the invariant culture, so a change
                    // of device culture between the write and the read does not matter.
                    var lastGlobalTime = DateTime.Parse(PlayerPrefs.GetString("GlobalRanking_LastShowTime_{0}", PliqUtils.CurrentTime.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                    // The elapsed time is measured from DateTime.Now, while the stored time comes
                    // from PliqUtils.CurrentTime. The two clocks must agree for the interval to
                    // mean anything.
                    var timeSinceGlobalLastRequested = DateTime.Now.Subtract(lastGlobalTime);
                    minutes = timeSinceGlobalLastRequested.TotalMinutes;
                    break;

                case RankingTypes.GlobalFacebook:
                    // Same one-day-back seeding, on the separate Facebook key.
                    if (!PlayerPrefs.HasKey("FacebookRanking_LastShowTime_{0}_{1}"))
                    {
                        PlayerPrefs.SetString("FacebookRanking_LastShowTime_{0}_{1}", PliqUtils.CurrentTime.AddDays(-1).ToString(CultureInfo.InvariantCulture));
                    }

                    var lastFbTime = DateTime.Parse(PlayerPrefs.GetString("FacebookRanking_LastShowTime_{0}_{1}", PliqUtils.CurrentTime.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                    var timeSinceFbLastRequested = DateTime.Now.Subtract(lastFbTime);
                    minutes = timeSinceFbLastRequested.TotalMinutes;
                    break;
            }

            // The comparison is strict, so an elapsed time exactly equal to the frequency still
            // counts as fresh. A stored time in the future gives negative minutes, which keeps the
            // list cached for any non-negative frequency.
            return minutes > frequency;
        }

        /// <summary>
        /// Requests the global ranking.
        /// </summary>
        /// <param name="rankingType">Ranking type.</param>
        /// <param name="fbFriendIds">Fb friend identifiers.</param>
        private void RequestGlobalRanking(RankingTypes rankingType, List<string> fbFriendIds = null, Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
        {
            // Only Global and GlobalFacebook send requests; any other type does nothing and the
            // callback never runs. The type is captured in each closure so the shared handler
            // knows which field to fill. Only isSuccess and the body reach the handler.
            switch (rankingType)
            {
                case RankingTypes.Global:
                    RankingRequestHelper.GetGlobalRanking((isSuccess, hasServerError, errorCode, responseData) =>
                    {
                        HandleRequestGlobalRankingResponse(rankingType, isSuccess, responseData, actionToInvoke);
                    });
                    break;
                case RankingTypes.GlobalFacebook:
                    // A list of exactly one id gets a fixed second id appended, so the request
                    // never goes out with a single id; this also changes the caller's list. The
                    // list must not be null here, and GetFacebookRanking always passes one.
                    if (fbFriendIds.Count() == 1)
                    {
                        fbFriendIds.Add("00000000");
                    }
                    RankingRequestHelper.GetChapterRanking(fbFriendIds, -1, (isSuccess, hasServerError, errorCode, responseData) =>
                    {
                        HandleRequestGlobalRankingResponse(rankingType, isSuccess, responseData, actionToInvoke);
                    });
                    break;
            }
        }


        /// <summary>
        /// Handles the global ranking response.
        /// </summary>
        /// <param name="rankingType">Ranking type.</param>
        private void HandleRequestGlobalRankingResponse(RankingTypes rankingType, bool isSuccess, string rankingData, Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
        {
            // On failure the callback still reports true and gets whatever list can be found.
            // Facebook reloads the stored copy whenever one exists, while global reloads only when
            // the in-memory list is null or empty. Timestamps are not touched on failure, so the
            // next call asks the server again.
            if (!isSuccess)
            {
                if (rankingType == RankingTypes.GlobalFacebook)
                {
                    if (PlayerPrefs.HasKey("FacebookRanking"))
                    {
                        var fbPrefsDataString = PlayerPrefs.GetString("FacebookRanking").ToString();

                        List<Data.Dto.Ranking> prefsData = JsonMapper.ToObject<List<Data.Dto.Ranking>>(fbPrefsDataString);

                        _facebookRankingList = this.SortRankingList(true, prefsData);

                        DownloadAvatars downloadAvatars = new DownloadAvatars
                        {
                            RankingList = _facebookRankingList
                        };
                        MessageBroker.Default.Publish(downloadAvatars);
                    }

                    actionToInvoke.SafeInvoke(rankingType, true, _facebookRankingList);
                }
                else
                {
                    if (_globalRankingList == null || _globalRankingList.Count <= 0)
                    {
                        if (PlayerPrefs.HasKey("GlobalRanking_{0}"))
                        {
                            List<Data.Dto.Ranking> prefsData =
                                    JsonMapper.ToObject<List<Data.Dto.Ranking>>(PlayerPrefs.GetString("GlobalRanking_{0}"));

                            _globalRankingList = this.SortRankingList(true, prefsData);

                            DownloadAvatars downloadAvatars = new DownloadAvatars
                            {
                                RankingList = _globalRankingList
                            };
                            MessageBroker.Default.Publish(downloadAvatars);

                        }

                    }

                    actionToInvoke.SafeInvoke(rankingType, true, _globalRankingList);

                }
            }

            else
            {
                // The body must be a JSON object whose "ranking" field holds the entries. That
                // field is reparsed through LitJson into Ranking objects and sorted by score
                // before being stored.
                JSONObject serverJSON = JSONObject.Parse(rankingData);
                List<Data.Dto.Ranking> globalRankingList = JsonMapper.ToObject<List<Data.Dto.Ranking>>(serverJSON["ranking"].ToString());

                globalRankingList = this.SortRankingList(true, globalRankingList);

                if (rankingType == RankingTypes.Global)
                {
                    // The global list is always replaced, even by an empty result, whereas the
                    // Facebook branch below keeps the old list when the result is empty.
                    _globalRankingList = globalRankingList;
                    DownloadAvatars downloadAvatars = new DownloadAvatars
                    {
                        RankingList = _globalRankingList
                    };
                    MessageBroker.Default.Publish(downloadAvatars);

                    if (GlobalRankingLoaded != null)
                    {
                        GlobalRankingLoaded();
                    }

                    CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Get Global Ranking from Server", "RankingManager");

                    // Saved before the player is merged below, so the stored JSON holds the server
                    // list as returned. The save also refreshes the timestamp that gates the next
                    // request, unless the list is empty.
                    SaveGlobalRankingData();
                }

                else
                {
                    // An empty or null result leaves the previous Facebook list in place. The
                    // loaded event still fires, and the save below writes the previous list, if
                    // non-empty, with a new timestamp.
                    if (globalRankingList != null && globalRankingList.Count > 0)
                    {
                        _facebookRankingList = globalRankingList;

                        DownloadAvatars downloadAvatars = new DownloadAvatars
                        {
                            RankingList = _facebookRankingList
                        };
                        MessageBroker.Default.Publish(downloadAvatars);
                    }

                    if (FacebookRankingLoaded != null)
                    {
                        FacebookRankingLoaded();
                    }

                    CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Get Facebook Ranking from Server", "RankingManager");

                    SaveFacebookRankingData();
                }

                // The merge works on the field for this type, while the callback receives the
                // local variable. These are the same object for global and for a non-empty
                // Facebook result, but differ when an empty Facebook result was discarded.
                UpdateUserInGlobalRankings(rankingType, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);

                actionToInvoke.SafeInvoke(rankingType, true, globalRankingList);
            }

        }

        /// <summary>
        /// Gets the local ranking.
        /// </summary>
        /// <param name="actionToInvoke">Action to invoke.</param>
        public void GetLocalRanking(Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
		{
			// Delegates with no friend ids; the local request path does not forward friend ids in
			// any case.
			GetLocalRankingList(null, actionToInvoke);
		    
		}


        public void GetLocalRankingList(List<string> fbFriendIds = null, Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
        {
            // Local freshness uses its own timestamp key, seeded one day back on first use and
            // compared strictly, as in the global check. The cached answer here does not merge the
            // player first, unlike the global cached path.
            if (!CheckLocalRankingShouldRequest(RankingTypes.Local))
            {
                actionToInvoke.SafeInvoke(RankingTypes.Local, true, _localRankingList);
            }

            else
            {
                RequestLocalRanking(RankingTypes.Local, fbFriendIds, actionToInvoke);
            }
        }

        private bool CheckLocalRankingShouldRequest(RankingTypes rankingType)
        {
            if (!PlayerPrefs.HasKey("LocalRanking_LastShowTime_{0}"))
            {
                PlayerPrefs.SetString("LocalRanking_LastShowTime_{0}", PliqUtils.CurrentTime.AddDays(-1).ToString(CultureInfo.InvariantCulture));
            }

            var lastTime = DateTime.Parse(PlayerPrefs.GetString("LocalRanking_LastShowTime_{0}", PliqUtils.CurrentTime.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            var timeSinceLastRequested = DateTime.Now.Subtract(lastTime);
            var minutes = timeSinceLastRequested.TotalMinutes;
            var frequency = _gameConfigManager.gameConfig.rankingUpdateFrequency;

            return minutes > frequency;
        }

        private void RequestLocalRanking(RankingTypes rankingType, List<string> fbFriendIds = null, Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
        {
            // Only the Local type sends a request; friend ids are not forwarded to the helper.
            switch (rankingType)
            {
                case RankingTypes.Local:
                    RankingRequestHelper.GetLocalRanking((isSuccess, hasServerError, errorCode, responseData) =>
                    {
                        HandleRequestLocalRankingResponse(rankingType, isSuccess, responseData, actionToInvoke);
                    });

                    break;
            }
        }

        private void HandleRequestLocalRankingResponse(RankingTypes rankingType, bool isSuccess, string rankingData, Action<RankingTypes, bool, List<Data.Dto.Ranking>> actionToInvoke = null)
        {
            // On failure the cached list goes back, with isLoaded set by whether a stored copy
            // exists. Neither the list nor the timestamp changes, so the next call retries.
            if (!isSuccess)
            {
                var isLoaded = PlayerPrefs.HasKey("LocalRanking_{0}");

                actionToInvoke.SafeInvoke(rankingType, isLoaded, _localRankingList);
            }
            else
            {
                JSONObject serverJSON = JSONObject.Parse(rankingData);

                List<Data.Dto.Ranking> globalRankingList = JsonMapper.ToObject<List<Data.Dto.Ranking>>(serverJSON["ranking"].ToString());

                // The sorted server list replaces the local list even when it is empty, and is
                // then saved with a fresh timestamp. Unlike the global handler, this one does not
                // merge the player in and raises no loaded event.
                _localRankingList = this.SortRankingList(true, globalRankingList);

                DownloadAvatars downloadAvatars = new DownloadAvatars();
                downloadAvatars.RankingList = _localRankingList;
                MessageBroker.Default.Publish(downloadAvatars);
                SaveLocalRankingData();

                actionToInvoke.SafeInvoke(rankingType, true, _localRankingList);
            }
        }

        /// <summary>
        /// Picks the field for the given type; any other type leaves a fresh empty list that is
        /// worked on and then dropped. The guards return without changes when the user data, its id
        /// or a positive high score is missing, when the name is exactly empty, or when the chosen
        /// list is null.
        /// </summary>
        public void UpdateUserInGlobalRankings(RankingTypes rankingType, string userId, int generalScore)
        {
            List<Data.Dto.Ranking> rankingList = new List<Data.Dto.Ranking>();

            if (rankingType == RankingTypes.Global)
            {
                rankingList = _globalRankingList;
            }

            if(rankingType == RankingTypes.Local)
            {
                rankingList = _localRankingList;
            }

            if(rankingType == RankingTypes.GlobalFacebook)
            {
                rankingList = _facebookRankingList;
            }

            if (_userDataManager.UserData == null)
            {
                return;
            }

            if (_userDataManager.UserData.userId == null)
            {
                return;
            }

            if (_userDataManager.UserData.userName == "")
            {
                return;
            }

            if (_userDataManager.UserData.userProgress.highScore <= 0)
            {
                return;
            }

            if (rankingList == null)
            {
                return;
            }

            // The lookup uses the stored user's id, not the userId argument. A matching entry
            // takes the current name and the generalScore argument.
            Data.Dto.Ranking user = rankingList.Find(delegate(Data.Dto.Ranking s) { return s.userId == _userDataManager.UserData.userId; });

            // if user found in leaderboard then update score & name
            if (user != null)
            {
                user.userName = _userDataManager.UserData.userName;
                user.generalScore = generalScore;
            }

            // re-sort the leaderboard after update user generalScore
            var sortedList = rankingList.OrderByDescending(s => s.generalScore).ToList();
            rankingList.Clear();
            rankingList.AddRange(sortedList);

            // Ranks are renumbered 1..n in sorted order. Example: scores 500, 300 and 100, where
            // the player at 300 now has 600, become 600, 500 and 100 with ranks 1, 2 and 3.
            int lastRank = 1;

            // loop throught rankingList to gets new rank
            foreach (var users in rankingList)
            {
                // if users is your user, only update its rank when it's not last in ranking
                if (users.userId == _userDataManager.UserData.userId)
                {
                    // Example: in a list of three with the player in last place, lastRank is 3 at
                    // that entry, 3 < 3 fails, and the entry keeps whatever rank it had before.
                    if (lastRank < rankingList.Count())
                    {
                        users.rank = lastRank;
                    }
                   
                }
                else
                {
                    users.rank = lastRank;
                }

                lastRank++;
            }


            // if user not found in ranking list, add user to last of list
            if (user == null)
            {
                // A new entry is appended after renumbering, with rank Count + 1 and without
                // re-sorting, so it stays last until the next call finds it and sorts it into
                // place. It takes the userId argument, but the stored high score and star count.
                rankingList.Add(new Data.Dto.Ranking(userId, _userDataManager.UserData.facebookUserId, _userDataManager.UserData.userName, _userDataManager.UserData.userCountryCode, _userDataManager.UserData.userProgress.highScore, rankingList.Count + 1, _userDataManager.UserData.userProgress.starCount, ""));
            }

        }

        /// <summary>
        /// Logs before the empty check, so the message appears even when nothing is written. The
        /// JSON and the timestamp are written together, and CheckGlobalRankingShouldRequest reads
        /// that timestamp, so a skipped save leaves the next call asking the server again.
        /// </summary>
        private void SaveGlobalRankingData()
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("Saving Global Ranking. Ranking Type > {0}", RankingTypes.Global), "RankingManager");

            if (_globalRankingList == null || _globalRankingList.Count <= 0)
            {
                return;
            }

            string json = JsonMapper.ToJson(_globalRankingList);

            PlayerPrefs.SetString("GlobalRanking_{0}", json);
            PlayerPrefs.SetString("GlobalRanking_LastShowTime_{0}", PliqUtils.CurrentTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the Facebook keys that LoadOfflineFacebookRankingData, GetFacebookRanking and the
        /// Facebook branch of CheckGlobalRankingShouldRequest read.
        /// </summary>
        private void SaveFacebookRankingData()
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("Saving Global Ranking. Ranking Type > {0}", RankingTypes.GlobalFacebook), "RankingManager");

            // An empty or null list is neither saved nor time-stamped, as in the global save; a
            // saved "null" would make every later start fail to load it.
            if (_facebookRankingList == null || _facebookRankingList.Count <= 0)
            {
                return;
            }

            string json = JsonMapper.ToJson(_facebookRankingList);

            PlayerPrefs.SetString("FacebookRanking", json);
            PlayerPrefs.SetString("FacebookRanking_LastShowTime_{0}_{1}", PliqUtils.CurrentTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// There is no empty check: an empty list is stored as an empty JSON array and still
        /// refreshes the timestamp. An empty server answer therefore holds off new local requests
        /// for rankingUpdateFrequency minutes.
        /// </summary>
        private void SaveLocalRankingData()
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("Saving Local Ranking. Ranking Type > {0}", RankingTypes.Local), "RankingManager");

            string json = JsonMapper.ToJson(_localRankingList);

            PlayerPrefs.SetString("LocalRanking_{0}", json);
            PlayerPrefs.SetString("LocalRanking_LastShowTime_{0}", PliqUtils.CurrentTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns a new list ordered by descending generalScore and leaves the input list
        /// unchanged. Equal scores keep their input order, since LINQ ordering is stable.
        /// </summary>
        private List<T> SortRankingList<T>(bool liveData, List<T> listToSort) where T : Data.Dto.Ranking
        {
        	// sort the leaderboard by score
            listToSort = listToSort.OrderByDescending(item => item.generalScore).ToList();

            return listToSort;
        }
        
        /// <summary>
        /// Only lists that are still null are fetched, and the Facebook list is not checked here.
        /// The Get methods still apply their freshness check, so with a recent timestamp the
        /// callback receives the cached value, which is still null.
        /// </summary>
        private void OnInternetReconnectedEvent()
        {
            Debug.Log("[RankingManager] => Internet Reconnected! Checking ranking lists!!");

            // check for update local ranking
            if (_localRankingList == null)
            {
                // Since LoadOfflineLocalRankingData always assigns a list, this branch runs only
                // if the field has been set to null since construction.
                Debug.Log("[RankingManager] => Get Local Ranking");
                GetLocalRanking(InitiliazeLocalRanking);
            }

            // check for update global ranking
            if (_globalRankingList == null)
            {
                Debug.Log("[RankingManager] => Get Global Ranking");
                GetGlobalRanking(InitiliazeGlobalRanking);
            }
        }

        /// <summary>
        /// Attaches the reconnect, login and friends-list handlers. The UserDataLoaded handler is
        /// attached separately, in the constructor.
        /// </summary>
        private void RegisterEvents()
        {
            _internetController.OnInternetReconnected += OnInternetReconnectedEvent;
            _userDataManager.LoginCompleted += OnLoginCompleted;
            _socialController.GetFacebookFriendsCompleted += Facebook_GetFacebookFriendsCompleted;
        }

        /// <summary>
        /// The status flag is ignored. Each list that exists gets the player's entry rewritten with
        /// the current name. The empty-name guard in UpdateUserInGlobalRankings skips all three
        /// when the new name is empty.
        /// </summary>
        public void OnUserNameChanged(bool status)
        {
            if (_userDataManager.UserData == null)
            {
                return;
            }

            UpdateUserInGlobalRankings(RankingTypes.Local, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);
            UpdateUserInGlobalRankings(RankingTypes.Global, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);
            UpdateUserInGlobalRankings(RankingTypes.GlobalFacebook, _userDataManager.UserData.userId, _userDataManager.UserData.userProgress.highScore);
        }

        /// <summary>
        /// Refreshes all three lists, and each callback stores its result back in its field. Each
        /// Get still applies its freshness check, so recently fetched lists come from memory. The
        /// Facebook callback may never run, which leaves that field as it was.
        /// </summary>
        private void OnLoginCompleted(bool isLogin)
        {
            //re-Initial ranking

            GetGlobalRanking(InitiliazeGlobalRanking);
            
            GetFacebookRanking(InitiliazeFacebookRanking);

            GetLocalRanking(InitiliazeLocalRanking);
        }

        /// <summary>
        /// Detaches the login and friends-list handlers attached in RegisterEvents.
        /// </summary>
        private void UnregisterEvents()
        {
            _userDataManager.LoginCompleted -= OnLoginCompleted;
            _socialController.GetFacebookFriendsCompleted -= Facebook_GetFacebookFriendsCompleted;
        }

        /// <summary>
        /// Stores whatever the callback delivers, null included, as the current global list. The
        /// Facebook and local setters below do the same for their fields.
        /// </summary>
        public void InitiliazeGlobalRanking(RankingTypes rankingType, bool liveData, List<Data.Dto.Ranking> globalRanking)
        {
            _globalRankingList = globalRanking;
        }

        public void InitiliazeFacebookRanking(RankingTypes rankingType, bool liveData, List<Data.Dto.Ranking> facebookRanking)
        {
            _facebookRankingList = facebookRanking;
        }

        private void InitiliazeLocalRanking(RankingTypes rankingType, bool liveData, List<Data.Dto.Ranking> localRanking)
        {
            _localRankingList = localRanking;
        }

        private void Facebook_GetFacebookFriendsCompleted(Dictionary<string, FacebookFriendData> facebookFriendDatas)
        {
        }

        /// <summary>
        /// Replaces the global list with fixed entries. The rank arguments repeat 1 to 10 in each
        /// block, but the sort and loop below overwrite them. Nothing is saved to PlayerPrefs, and
        /// the player is not merged in.
        /// </summary>
        public void CreateDefaultGlobalRanking()
        {
            _globalRankingList = new List<Data.Dto.Ranking>();

            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Li", "", 2745610, 1, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yasmin", "", 2653700, 2, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Riku", "", 2354770, 3, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Enya", "", 2164320, 4, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Seo-yun", "", 2056480, 5, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Steve", "", 1976430, 6, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Tony", "", 1935230, 7, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "ZhangWei", "", 1875650, 8, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Robert", "", 1774310, 9, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Anastasia", "", 1683320, 10, 0, ""));

            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Bellatrix", "", 1548570, 1, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Abdel", "", 1513050, 2, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Katarina", "", 142400, 3, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Michael", "", 1423860, 4, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Bianca", "", 1348730, 5, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Caleb", "", 1295120, 6, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Robert", "", 1275020, 7, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Gilbert", "", 1183530, 8, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Olivia", "", 1122450, 9, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Haruto", "", 951010, 10, 0, ""));

            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Franklin", "", 214310, 1, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ulfric", "", 185770, 2, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Sora", "", 142400, 3, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Michael", "", 113550, 4, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Margaret", "", 106770, 5, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ji-Woo", "", 983520, 6, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "George", "", 951010, 7, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yang", "", 912320, 8, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Todd", "", 865500, 9, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Reo", "", 823600, 10, 0, ""));

            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Maksim", "", 765420, 1, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Lee", "", 745050, 2, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Kaan", "", 713430, 3, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ji-Yoo", "", 655320, 4, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Franciszka", "", 627650, 5, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Etna", "", 535800, 6, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yosef", "", 516310, 7, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Umar", "", 487600, 8, 0, ""));           
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ivan", "", 455310, 9, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Dariusz", "", 396520, 10, 0, ""));

            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Dave", "", 383770, 1, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Caleb", "", 376450, 2, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Nancy", "", 365310, 3, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Vanessa", "", 342670, 4, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Harry", "", 310540, 5, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Steve", "", 289060, 6, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "WangXiuYing", "", 263080, 7, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Cyrille", "", 231490, 8, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Taylor", "", 187510, 9, 0, ""));
            _globalRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yorick", "", 173230, 10, 0, ""));

            // Sorting by score and then numbering from 1 gives all 50 entries unique ranks in
            // score order, with equal scores keeping their insertion order. Example: the highest
            // score gets rank 1 and the lowest gets rank 50.
            _globalRankingList = _globalRankingList.OrderByDescending(x => x.generalScore).ToList();

            for (int i = 0; i < _globalRankingList.Count; i++)
            {
                _globalRankingList[i].rank = i + 1;
            }
        }

        /// <summary>
        /// Follows the same pattern as the global defaults, with 30 entries that also carry star
        /// counts; ranks follow generalScore only, never the star count.
        /// </summary>
        public void CreateDefaultLocalRanking()
        {
            _localRankingList = new List<Data.Dto.Ranking>();

            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Franklin", "", 214310, 1, 2400, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ulfric", "", 185770, 2, 2300, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Sora", "", 142400, 3, 2200, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Michael", "", 113550, 4, 2050, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Margaret", "", 106770, 5, 1950, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ji-Woo", "", 983520, 6, 1750, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "George", "", 951010, 7, 1600, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yang", "", 912320, 8, 1550, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Todd", "", 865500, 9, 1420, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Reo", "", 823600, 10, 1400, ""));

            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Maksim", "", 765420, 1, 1250, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Lee", "", 745050, 2, 1300, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Kaan", "", 713430, 3, 1290, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ji-Yoo", "", 655320, 4, 1175, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Franciszka", "", 627650, 5, 1050, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Etna", "", 535800, 6, 1040, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yosef", "", 516310, 7, 1000, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Umar", "", 487600, 8, 900, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ivan", "", 455310, 9, 550, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Dariusz", "", 396520, 10, 870, ""));

            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Dave", "", 383770, 1, 900, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Caleb", "", 376450, 2, 750, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Nancy", "", 365310, 3, 650, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Vanessa", "", 342670, 4, 600, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Harry", "", 310540, 5, 590, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Steve", "", 289060, 6, 550, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "WangXiuYing", "", 263080, 7, 500, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Cyrille", "", 231490, 8, 460, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Taylor", "", 187510, 9, 450, ""));
            _localRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yorick", "", 173230, 10, 400, ""));
      
            // After this, rank runs from 1 to 30 by descending score, regardless of insertion
            // order or the rank arguments above.
            _localRankingList = _localRankingList.OrderByDescending(x => x.generalScore).ToList();

            for (int i = 0; i < _localRankingList.Count; i++)
            {
                _localRankingList[i].rank = i + 1;
            }
        }

        /// <summary>
        /// Builds the same fixed entries as the global defaults, but as separate objects, so a
        /// merge into one list never touches the other.
        /// </summary>
        public void CreateDefaultFacebookRanking()
        {
            _facebookRankingList = new List<Data.Dto.Ranking>();

            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Li", "", 2745610, 1, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yasmin", "", 2653700, 2, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Riku", "", 2354770, 3, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Enya", "", 2164320, 4, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Seo-yun", "", 2056480, 5, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Steve", "", 1976430, 6, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Tony", "", 1935230, 7, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "ZhangWei", "", 1875650, 8, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Robert", "", 1774310, 9, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Anastasia", "", 1683320, 10, 0, ""));

            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Bellatrix", "", 1548570, 1, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Abdel", "", 1513050, 2, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Katarina", "", 142400, 3, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Michael", "", 1423860, 4, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Bianca", "", 1348730, 5, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Caleb", "", 1295120, 6, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Robert", "", 1275020, 7, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Gilbert", "", 1183530, 8, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Olivia", "", 1122450, 9, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Haruto", "", 951010, 10, 0, ""));

            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Franklin", "", 214310, 1, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ulfric", "", 185770, 2, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Sora", "", 142400, 3, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Michael", "", 113550, 4, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Margaret", "", 106770, 5, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ji-Woo", "", 983520, 6, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "George", "", 951010, 7, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yang", "", 912320, 8, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Todd", "", 865500, 9, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Reo", "", 823600, 10, 0, ""));

            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Maksim", "", 765420, 1, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Lee", "", 745050, 2, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Kaan", "", 713430, 3, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ji-Yoo", "", 655320, 4, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Franciszka", "", 627650, 5, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Etna", "", 535800, 6, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yosef", "", 516310, 7, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Umar", "", 487600, 8, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Ivan", "", 455310, 9, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Dariusz", "", 396520, 10, 0, ""));

            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Dave", "", 383770, 1, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Caleb", "", 376450, 2, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Nancy", "", 365310, 3, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Vanessa", "", 342670, 4, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Harry", "", 310540, 5, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Steve", "", 289060, 6, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "WangXiuYing", "", 263080, 7, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Cyrille", "", 231490, 8, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Taylor", "", 187510, 9, 0, ""));
            _facebookRankingList.Add(new Data.Dto.Ranking(null, "-1", "Yorick", "", 173230, 10, 0, ""));

            // Ranks become 1 to 50 in descending score order, as in the global defaults.
            _facebookRankingList = _facebookRankingList.OrderByDescending(x => x.generalScore).ToList();

            for (int i = 0; i < _facebookRankingList.Count; i++)
            {
                _facebookRankingList[i].rank = i + 1;
            }
        }
    }
}
