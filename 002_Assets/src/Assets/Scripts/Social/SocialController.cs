/*
 * Handles Facebook login, friend loading and sharing by calling the _lorlaNia instance and turning
 * its callbacks into events, with some flags and raw JSON cached in PlayerPrefs.
 * LoginWithFacebook's handler records IsFacebookUser, runs the caller's callback and then starts
 * GetFriends. A share starts from ShareOnWall or from StartFacebookShareAction, whose
 * FacebookShareOpenGraph needs ReturnUrl from QueryBuilder first. ShareAction may first ask for
 * publish permission, and both share paths end in OnActionShared. CurrentFacebookShareType is
 * shared state that every share event reports.
 */
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Social.OpenGraph;
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Social
{
    /// <summary>
    /// Wraps the Facebook session held by _lorlaNia and reports login, friend loading and sharing
    /// results through events; call sites should subscribe before starting an operation.
    /// </summary>
    public class SocialController
    {
        /// <summary>
        /// Raised by the login handler after the caller's callback has run and GetFriends has been
        /// started.
        /// </summary>
        public event Action<bool> LoggedInCompleted;
        /// <summary>
        /// Receives the FacebookFriendsWhoPlayGameList instance itself, which is cleared and
        /// refilled on the next successful load.
        /// </summary>
        public event Action<Dictionary<string, FacebookFriendData>> GetFacebookFriendsCompleted;
        /// <summary>
        /// Receives the FacebookFriendsWhoNotPlayGameList instance itself; it holds only friend
        /// ids.
        /// </summary>
        public event Action<List<string>> GetFacebookInvitableFriendsCompleted;
        /// <summary>
        /// Every call shown passes true as the flag.
        /// </summary>
        public event Action<bool, FacebookShareTypes> FacebookShareStarted;
        /// <summary>
        /// Carries the success flag, the id read from the share result (an empty string on failure)
        /// and the share type.
        /// </summary>
        public event Action<bool, string, FacebookShareTypes> FacebookShareCompleted;
        /// <summary>
        /// Created in the constructor; every session query and Facebook call goes through it.
        /// </summary>
        private readonly LorlaNia _lorlaNia;

        public AccessToken AccessToken { get { return _lorlaNia.GetAccessToken(); } }
        public bool IsLoggedIn { get { return _lorlaNia.IsLoggedIn(); } }

        /// <summary>
        /// Stored in PlayerPrefs as 1 or 0 so it lasts across restarts; a missing key reads as
        /// false. Only the login handler sets it.
        /// </summary>
        public bool IsFacebookUser
        {
            get { return PlayerPrefs.GetInt("IsFacebookUser", 0) != 0; }
            private set { PlayerPrefs.SetInt("IsFacebookUser", value ? 1 : 0); }
        }

        public string FacebookUserId { get { return _lorlaNia.UserId; } }
        public string FacebookThirdPartyId { get { return _lorlaNia.UserThirdPartyId; } }
        public string FacebookUserEmail { get { return _lorlaNia.Email; } }
        public string FacebookUserName { get { return _lorlaNia.FacebookName; } }
        public string FacebookFirstName { get { return _lorlaNia.FacebookFirstName; } }
        public string FacebookGender { get { return _lorlaNia.Gender; } }
        public string AgeRangeMin { get { return _lorlaNia.AgeRangeMin; } }
        public string AgeRangeMax { get { return _lorlaNia.AgeRangeMax; } }
        public Texture2D ProfileImageTexture { get { return _lorlaNia.ProfileImageTexture; } }
        public string ProfileImageUrl { get { return _lorlaNia.ProfileImageUrl; } }
        public string FacebookUserCurrency { get { return _lorlaNia.UserCurrency; } }
        public bool FacebookUserHasEmailPermission { get { return _lorlaNia.HasEmailPermission; } }
        public bool FacebookUserHasFriendsPermission { get { return _lorlaNia.HasFriendsPermission; } }
        public bool FacebookUserHasPublishPermission { get { return _lorlaNia.HasPublishPermission; } }

        /// <summary>
        /// Set when a share starts and read again when the result or a refusal arrives, to label
        /// FacebookShareCompleted.
        /// </summary>
        public FacebookShareTypes CurrentFacebookShareType { get; set; }

        /// <summary>
        /// The constructor fills only SendInvitation, which InviteFriends reads; its two strings
        /// are passed to AppRequest as given.
        /// </summary>
        public Dictionary<FacebookRequestTypes, FacebookRequestOpenGraph> FacebookRequestOpenGraphs;

        /// <summary>
        /// Keyed by friend id and rebuilt by SocialController_GetFriendsPlayingGame.
        /// </summary>
        public Dictionary<string, FacebookFriendData> FacebookFriendsWhoPlayGameList;
        public List<string> FacebookFriendsWhoNotPlayGameList;
        /// <summary>
        /// This class only reads it, in GetFriendAvatar.
        /// </summary>
        public Dictionary<string, Texture2D> FriendsAvatars;

        public event Action OnFacebookLoginStart;
        public event Action OnFacebookEventSuccess;
        public event Action OnFacebookLoginFailed;
        public event Action OnFacebookOverride;

        /// <summary>
        /// Callback for the pending reauthorization; a new request overwrites it.
        /// </summary>
        private Action<bool> _actionToInvokeAfterReauthorizeWithPublishPermission;
        /// <summary>
        /// Remembers the subscribed login handler so the next LoginWithFacebook call can remove it
        /// before adding a new one.
        /// </summary>
        private Action<bool> _actionToInvokeAfterFbLogin;
        /// <summary>
        /// Passed as the request filters so the invite dialog lists only friends who do not use the
        /// app.
        /// </summary>
        private readonly List<object> _filters;
        private FacebookFriendsAvatarController _avatarController;

        /// <summary>
        /// Creates the _lorlaNia instance and empty friend collections, and keeps the avatar
        /// controller for use after a friend load.
        /// </summary>
        public SocialController(FacebookFriendsAvatarController avatarController)
        {
            FacebookRequestOpenGraphs = new Dictionary<FacebookRequestTypes, FacebookRequestOpenGraph>()
            {
                {
                    FacebookRequestTypes.SendInvitation, new FacebookRequestOpenGraph()
                    {
                        RequestName = "Game_FB_Invite_Title",
                        RequestDesc = "Game_FB_Invite_Desc",
                    }
                },
            };
            FacebookFriendsWhoPlayGameList = new Dictionary<string, FacebookFriendData>();
            FacebookFriendsWhoNotPlayGameList = new List<string>();
            FriendsAvatars = new Dictionary<string, Texture2D>();

            _filters = new List<object> { "app_non_users" };
            _avatarController = avatarController;
            _lorlaNia = new LorlaNia();
        }

        /// <summary>
        /// Subscribes before starting the request, so the result cannot arrive before a handler is
        /// listening.
        /// </summary>
        public void ReauthorizeWithPublishPermission(Action<bool> actionToInvoke = null)
        {
            _actionToInvokeAfterReauthorizeWithPublishPermission = actionToInvoke;
            _lorlaNia.ReauthorizedCompleted += SocialController_ReauthorizedCompleted;
            _lorlaNia.ReauthorizeWithPublishPermissions();
        }

        private void SocialController_ReauthorizedCompleted(bool isSuccess)
        {
            // Unsubscribes first so this handler runs once for each request.
            _lorlaNia.ReauthorizedCompleted -= SocialController_ReauthorizedCompleted;

            if (_actionToInvokeAfterReauthorizeWithPublishPermission != null)
            {
                _actionToInvokeAfterReauthorizeWithPublishPermission(isSuccess);
            }
        }

        /// <summary>
        /// Returns false for a null or empty id even when FacebookUserId is also empty, so an unset
        /// id never matches.
        /// </summary>
        public bool IsCorrectUser(string platformUserId)
        {
            return IsLoggedIn && !string.IsNullOrEmpty(platformUserId) && FacebookUserId == platformUserId;
        }

        /// <summary>
        /// The action name is the enum name of the action type. The parameter key is the enum name
        /// of the associated object, mapped to ReturnUrl, and "Profile" is mapped to the current
        /// user id.
        /// </summary>
        public void StartFacebookShareAction(FacebookShareOpenGraph facebookShareOpenGraph)
        {
            string fbActionType = facebookShareOpenGraph.OpenGraphObjectInfo.FacebookActionType.ToString();
            string fbOpenGraphMetaObjectShare = facebookShareOpenGraph.OpenGraphObjectInfo.FacebookAssociatedObject.ToString();
            string userId = FacebookUserId;

            string action = fbActionType;
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { fbOpenGraphMetaObjectShare, facebookShareOpenGraph.ReturnUrl},
                {"Profile", userId }
            };

            ShareAction(action, parameters);
        }

        /// <summary>
        /// Raises FacebookShareStarted, then either posts at once or first asks for publish
        /// permission. After a granted request it calls itself again, so FacebookShareStarted is
        /// raised a second time.
        /// </summary>
        private void ShareAction(string action, Dictionary<string, string> parameters)
        {
            CurrentFacebookShareType = FacebookShareTypes.ShareAction;
            FireFacebookShareStarted(true, CurrentFacebookShareType);

            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("ShareAction Sharing Type -> {0}", CurrentFacebookShareType), "SocialController");
            // Without publish permission, a refused request blocks new prompts for more than three
            // whole days. Example: asked 3 days 20 hours ago gives Days = 3, which is not > 3, so
            // the share ends at once as failed.
            if (!FacebookUserHasPublishPermission)
            {
                // No stored date means no earlier refusal was recorded, so permission is asked for
                // at once.
                if (PlayerPrefs.HasKey("PermissionAskedDate"))
                {
                    // Written and parsed in the invariant culture, so a culture change between
                    // writing and reading does not matter.
                    DateTime permAskedDate = DateTime.Parse(PlayerPrefs.GetString("PermissionAskedDate"), CultureInfo.InvariantCulture);
                    // TimeSpan.Days counts only whole days and drops the rest.
                    int dayPassed = DateTime.UtcNow.Subtract(permAskedDate).Days;
                    if (dayPassed > 3)
                    {
                        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("ShareAction {0} > Day Passed Since Last Permission Asked. So Ask Once More For > {1}", dayPassed, CurrentFacebookShareType), "SocialController");
                    }
                    else
                    {
                        CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("ShareAction Already Asked -> {0} day ago", dayPassed), "SocialController");
                        FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                        return;
                    }
                }

                // When permission is refused, the current UTC time is stored so the next three
                // whole days skip the prompt. When it is granted, the retry checks
                // FacebookUserHasPublishPermission again before posting.
                ReauthorizeWithPublishPermission(isSuccess =>
                {
                    if (!isSuccess)
                    {
                        PlayerPrefs.SetString("PermissionAskedDate", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
                        FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                    }
                    else
                    {
                        ShareAction(action, parameters);
                    }
                });
            }
            else
            {
                // The result comes back through OnActionShared.
                _lorlaNia.ShareAction(action, parameters, OnActionShared);
            }
        }

        /// <summary>
        /// Checks no permission before sharing. Empty strings fill the FeedShare arguments this
        /// method does not expose, and the result comes back through OnActionShared.
        /// </summary>
        public void ShareOnWall(Uri contentUrl = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null)
        {
            CurrentFacebookShareType = FacebookShareTypes.ShareOnWall;
            FireFacebookShareStarted(true, CurrentFacebookShareType);

            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, string.Format("ShareOnWall Sharing Type > {0}", CurrentFacebookShareType), "SocialController");
            _lorlaNia.FeedShare(string.Empty, contentUrl, string.Empty, contentTitle, contentDescription, photoURL, string.Empty, OnActionShared);
        }

        /// <summary>
        /// Success needs no error and a non-empty JSON object with no "cancelled" key, whatever
        /// that key's value. The first key found among id, post_id, postId and callback_id is
        /// reported. Example: {"post_id":"123"} gives (true, "123"); {"cancelled":false} gives
        /// (false, "").
        /// </summary>
        public void OnActionShared(IShareResult result)
        {
            if (result == null || !string.IsNullOrEmpty(result.Error))
            {
                FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
            }
            else
            {
                var shareResultData = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                // temp is declared here and reused by the id lookups below, so it ends up holding
                // the value of the first key found.
                if (shareResultData != null && shareResultData.Count > 0 && !shareResultData.TryGetValue("cancelled", out object temp))
                {
                    bool hasParameterOfPostReturnData =
                        shareResultData.TryGetValue("id", out temp) ||
                        shareResultData.TryGetValue("post_id", out temp) ||
                        shareResultData.TryGetValue("postId", out temp) ||
                        shareResultData.TryGetValue("callback_id", out temp);

                    if (hasParameterOfPostReturnData)
                        FireFacebookShareCompleted(true, temp.ToString(), CurrentFacebookShareType);
                    else
                        FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
                else
                {
                    FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
            }
        }

        /// <summary>
        /// Applies the same rules as the IShareResult overload to Graph results.
        /// </summary>
        public void OnActionShared(IGraphResult result)
        {
            if (result == null || !string.IsNullOrEmpty(result.Error))
            {
                FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
            }
            else
            {
                var shareResultData = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                if (shareResultData != null && shareResultData.Count > 0 && !shareResultData.TryGetValue("cancelled", out object temp))
                {
                    bool hasParameterOfPostReturnData =
                        shareResultData.TryGetValue("id", out temp) ||
                        shareResultData.TryGetValue("post_id", out temp) ||
                        shareResultData.TryGetValue("postId", out temp) ||
                        shareResultData.TryGetValue("callback_id", out temp);

                    if (hasParameterOfPostReturnData)
                        FireFacebookShareCompleted(true, temp.ToString(), CurrentFacebookShareType);
                    else
                        FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
                else
                {
                    FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
            }
        }

        /// <summary>
        /// Does nothing when logged out. No event is raised; only callbackDelegate sees the result.
        /// </summary>
        public void InviteFriends(FacebookDelegate<IAppRequestResult> callbackDelegate = null)
        {
            if (!IsLoggedIn)
                return;
            _lorlaNia.AppRequest(FacebookRequestOpenGraphs[FacebookRequestTypes.SendInvitation].RequestDesc, FacebookRequestOpenGraphs[FacebookRequestTypes.SendInvitation].RequestName, callbackDelegate, null, _filters, null, 10, string.Empty);
        }

        /// <summary>
        /// Returns silently when logged out or without friends permission, so
        /// GetFacebookFriendsCompleted is not raised in that case.
        /// </summary>
        public void GetFriends()
        {
            if (!IsLoggedIn || !FacebookUserHasFriendsPermission)
                return;

            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Facebook Get Friends..", "SocialController");

            _lorlaNia.GetFriendsWhoPlayGame(SocialController_GetFriendsPlayingGame);
        }

        public void GetInvitableFriends()
        {
            if (!IsLoggedIn || !FacebookUserHasFriendsPermission)
                return;

            _lorlaNia.GetFriendsWhoNotPlayGame(SocialController_GetFriendsNotPlayingGame);
        }

        /// <summary>
        /// An error or failure keeps the old list. Otherwise the list is cleared first, so a
        /// response with no "data" key or an empty array leaves it empty, with no event raised and
        /// nothing cached.
        /// </summary>
        private void SocialController_GetFriendsPlayingGame(bool isSuccessful, IGraphResult result)
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Get Facebook Friends is success => " + isSuccessful + " error => " + result.Error, "SocialController");
            if (!string.IsNullOrEmpty(result.Error) || !isSuccessful)
                return;

            FacebookFriendsWhoPlayGameList.Clear();
            var data = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (data != null && data.Count > 0)
            {
                if (!data.TryGetValue("data", out object rawData))
                    return;

                // MiniJSON decodes a JSON array as List<object>, so this cast expects "data" to be
                // an array.
                var playingFriendsList = (List<object>)rawData;
                if (playingFriendsList.Count <= 0)
                    return;

                foreach (var item in playingFriendsList)
                {
                    var friendsGraphData = item as Dictionary<string, object>;
                    if (friendsGraphData != null && friendsGraphData.Count > 0)
                    {
                        // A missing id or name becomes an empty string.
                        var facebookId = Facebook.Unity.Utilities.TryGetValue(friendsGraphData, "id", out string tempString) ? tempString : string.Empty;
                        var facebookName = Facebook.Unity.Utilities.TryGetValue(friendsGraphData, "name", out tempString) ? tempString : string.Empty;
                        var profileImageUrl = string.Empty;
                        var isSilhouette = false;

                        // Expected shape: {"picture":{"data":{"url":...,"is_silhouette":...}}}.
                        // Any missing level leaves the URL empty and IsSilhouette false.
                        if (friendsGraphData.TryGetValue("picture", out object rawProfileData))
                        {
                            var profileData = rawProfileData as Dictionary<string, object>;
                            if (profileData != null && profileData.Count > 0 && profileData.TryGetValue("data", out object layerSecondLevelData))
                            {
                                var profileSecondLevelData = layerSecondLevelData as Dictionary<string, object>;
                                if (profileSecondLevelData != null && profileSecondLevelData.Count > 0)
                                {
                                    profileImageUrl = Facebook.Unity.Utilities.TryGetValue(profileSecondLevelData, "url", out string urlValue) ? urlValue : string.Empty;
                                    // True only when the key is present, reads as a bool and is
                                    // true.
                                    isSilhouette = Facebook.Unity.Utilities.TryGetValue(profileSecondLevelData, "is_silhouette", out bool isSil) && isSil;
                                }
                            }
                        }

                        FacebookFriendsWhoPlayGameList.Add(facebookId, new FacebookFriendData(facebookName, facebookId, isSilhouette, profileImageUrl));
                    }
                }

                // Avatars are requested after the list is rebuilt and before subscribers are told,
                // so they run against the new ids.
                _avatarController.GetAllFriendsAvatar();
                FireGetFacebookFriendsCompleted(FacebookFriendsWhoPlayGameList);
                // The raw response is cached only after a non-empty "data" array has been
                // processed.
                PlayerPrefs.SetString("FB_Friends", result.RawResult);
            }
        }

        /// <summary>
        /// Follows the same clear-then-parse rules as the playing-friends handler but keeps only
        /// ids, and writes no log.
        /// </summary>
        private void SocialController_GetFriendsNotPlayingGame(bool isSuccessful, IGraphResult result)
        {
            if (!string.IsNullOrEmpty(result.Error) || !isSuccessful)
                return;


            FacebookFriendsWhoNotPlayGameList.Clear();
            var data = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (data != null && data.Count > 0)
            {
                if (!data.TryGetValue("data", out object rawData))
                    return;

                var nonPlayingFriendsList = (List<object>)rawData;
                if (nonPlayingFriendsList.Count <= 0)
                    return;

                foreach (var item in nonPlayingFriendsList)
                {
                    var invitableFriendsGraphData = item as Dictionary<string, object>;
                    if (invitableFriendsGraphData != null && invitableFriendsGraphData.Count > 0)
                    {
                        // A missing id yields string.Empty, so an empty string is added to the
                        // list.
                        var facebookId = invitableFriendsGraphData.TryGetValue("id", out object tempString) ? tempString : string.Empty;
                        FacebookFriendsWhoNotPlayGameList.Add(facebookId.ToString());
                    }
                }

                FireGetFacebookInvitableFriendsCompleted(FacebookFriendsWhoNotPlayGameList);
                // Cached only when the "data" array was non-empty.
                PlayerPrefs.SetString("FB_InvitableFriends", result.RawResult);
            }
        }

        /// <summary>
        /// Returns null when no texture is stored for the id or the stored value is null. Otherwise
        /// it builds a new Sprite on each call over the whole texture, pivoted at the centre at 100
        /// pixels per unit; a 128×128 texture gives the rect (0, 0, 128, 128).
        /// </summary>
        public Sprite GetFriendAvatar(string userId)
        {
            Texture2D texture = FriendsAvatars.ContainsKey(userId) ? FriendsAvatars[userId] : null;
            return texture != null
                ? Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f)
                : null;
        }

        /// <summary>
        /// Does nothing when no session is logged in.
        /// </summary>
        public void Logout()
        {
            if (IsLoggedIn)
                _lorlaNia.LogOut();
        }

        /// <summary>
        /// Raises OnFacebookLoginStart, then logs in or, for a live session with a token, only
        /// fetches the user details. Both paths finish through LoggedInCompleted.
        /// </summary>
        public void LoginWithFacebook(Action<bool> actionToInvoke = null)
        {
            OnFacebookLoginStart.SafeInvoke();
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "LoginWithFacebook", "SocialController");
            // A local function is used so the same delegate can be removed after it runs; a
            // handler left by a login that never answered (cancelled) is removed first.
            _lorlaNia.LoggedInCompleted -= _actionToInvokeAfterFbLogin;
            _actionToInvokeAfterFbLogin = LoginHandler;
            _lorlaNia.LoggedInCompleted += _actionToInvokeAfterFbLogin;
            // A session reported as logged in but with a null token is still sent through a full
            // login.
            if (!IsLoggedIn || AccessToken == null)
            {
                _lorlaNia.LogIn();
            }
            else
            {
                _lorlaNia.GetInformationsAfterLogin();
            }

            // Order of steps: save IsFacebookUser, run the caller's callback, start GetFriends,
            // raise LoggedInCompleted, then the success or failure event.
            void LoginHandler(bool isSuccess)
            {
                // A failed login resets the stored flag to false, even if an earlier login
                // succeeded.
                IsFacebookUser = isSuccess;

                actionToInvoke.SafeInvoke(isSuccess);
                GetFriends();
                LoggedInCompleted.SafeInvoke(isSuccess);

                if (isSuccess)
                {
                    CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Facebook Login completed.", "SocialController");
                    OnFacebookEventSuccess.SafeInvoke();
                }
                else
                {
                    CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "Facebook Login error.", "SocialController");
                    OnFacebookLoginFailed.SafeInvoke();
                }

                // After removing itself, _actionToInvokeAfterFbLogin still refers to this handler,
                // so the removal in the next LoginWithFacebook call does nothing.
                _lorlaNia.LoggedInCompleted -= LoginHandler;
            }

        }

        /// <summary>
        /// Checks for null because an event with no subscribers is null.
        /// </summary>
        private void FireGetFacebookFriendsCompleted(Dictionary<string, FacebookFriendData> facebookFriends)
        {
            if (GetFacebookFriendsCompleted != null)
                GetFacebookFriendsCompleted(facebookFriends);
        }

        private void FireGetFacebookInvitableFriendsCompleted(List<string> facebookInvitableFriends)
        {
            if (GetFacebookInvitableFriendsCompleted != null)
                GetFacebookInvitableFriendsCompleted(facebookInvitableFriends);
        }

        private void FireFacebookShareStarted(bool isSuccess, FacebookShareTypes facebookShareType)
        {
            if (FacebookShareStarted != null)
                FacebookShareStarted(isSuccess, facebookShareType);
        }

        /// <summary>
        /// The request id is empty whenever isSuccess is false.
        /// </summary>
        private void FireFacebookShareCompleted(bool isSuccess, string requestId, FacebookShareTypes facebookShareType)
        {
            if (FacebookShareCompleted != null)
                FacebookShareCompleted(isSuccess, requestId, facebookShareType);
        }
    }

    /// <summary>
    /// Holds one friend parsed from the Graph response. The full constructor defaults
    /// MaxAchievedLevel and Score to -1, while the parameterless one leaves them at 0.
    /// </summary>
    public class FacebookFriendData
    {
        public string Name { get; set; }
        public string FacebookId { get; set; }
        /// <summary>
        /// A public field rather than a property; it is true when Graph reported the default
        /// silhouette picture.
        /// </summary>
        public bool IsSilhouette;
        public string ProfilePictureUrl { get; set; }

        public int MaxAchievedLevel { get; set; }
        public int Score { get; set; }

        public FacebookFriendData() { }

        public FacebookFriendData(string name, string facebookId, bool isSilhouette, string profilePictureUrl, int maxAchievedLevel = -1, int score = -1)
        {
            Name = name;
            FacebookId = facebookId;
            IsSilhouette = isSilhouette;
            ProfilePictureUrl = profilePictureUrl;
            MaxAchievedLevel = maxAchievedLevel;
            Score = score;
        }
    }
}
