/*
 * Wraps the OneSignal push SDK for the game. When user data loads, it restores remembered
 * scheduled pushes from ObscuredPrefs, starts the SDK with auto-prompt off and privacy consent
 * required, and attaches the permission and subscription observers. Subscription changes store the
 * OneSignal player id and token in ObscuredPrefs and re-broadcast them through static events. The
 * scheduling and cancel methods need that stored player id and report back through success
 * callbacks. Scheduled pushes are tracked per template in a dictionary mirrored to ObscuredPrefs:
 * a record is saved after scheduling succeeds and removed after a server cancel succeeds, with
 * OnlinePushDelivery as the JSON record of one push.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Plugins.Raldadex.Extensions;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.Request.Notification;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Util;
using Boomlagoon.JSON;
using BestHTTP;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Zenject;
using LogLevels = CreaLogManager.LogLevels;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Notification
{
    /// <summary>
    /// _userDataManager comes from Zenject field injection. If it is still null when OnEnable runs,
    /// this component's own hook into UserDataLoaded is never added, and the SDK is only started if
    /// OnUserDataLoaded is called from elsewhere.
    /// </summary>
    public class OneSignalManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so subscribers hear every instance. Arguments are (fromSubscribed, toSubscribed,
        /// player id, push token); the id and token are empty strings once the user is
        /// unsubscribed.
        /// </summary>
        public static event Action<bool, bool, string, string> OnNotificationSubscribe;
        /// <summary>
        /// Arguments are (accepted, player id, push token). A declined prompt sends false with two
        /// empty strings.
        /// </summary>
        public static event Action<bool, string, string> OnNotificationPrompt;
        /// <summary>
        /// Carries the body text of a notification the user opened.
        /// </summary>
        public static event Action<string> OnNotificationOpen;

        /// <summary>
        /// Raised with a reward amount only through FireRewardReceivedOnNotificationOpen.
        /// </summary>
        public static event Action<int> RewardReceivedOnNotificationOpen;
        
        /// <summary>
        /// Raised with true by RegisterForPushNotifications as soon as the subscription is
        /// requested, before the subscription observer confirms anything.
        /// </summary>
        public event Action<bool> OnRegisterCompleted;
        /// <summary>
        /// Carries the "message_id" value from an opened notification's additional data, and only
        /// when that key is present.
        /// </summary>
        public event Action<string> OnNotificationOpened;
        
        /// <summary>
        /// Written by OnSubscriptionObserver with the new subscribed state. Read by
        /// RegisterForPushNotifications to skip a repeat registration.
        /// </summary>
        public const string NotificationsRegisteredPref = "NotificationSubscribed";
        private Game.Controllers.AnalyticsController _analyticsController;
        /// <summary>
        /// These two ids are passed to OneSignal.StartInit in InitializeOneSignal.
        /// </summary>
        [SerializeField] private string _oneSignalAppId;
        [SerializeField] private string _googleSenderId;

        [Inject] private UserDataManager _userDataManager;

        /// <summary>
        /// Stays null until InitializeOnlinePushDeliveries runs from OnUserDataLoaded, so every
        /// save, delete, schedule or cancel helper below needs that call first.
        /// </summary>
        private Dictionary<NotificationTemplates, OnlinePushDelivery> _onlinePushDeliveries;
        /// <summary>
        /// Maps each template to one or more OneSignal template ids, and ScheduleOnlinePushDelivery
        /// picks one at random. Any template value that gets scheduled needs a non-empty entry
        /// here, or the dictionary lookup or array index throws.
        /// </summary>
        private readonly Dictionary<NotificationTemplates, string[]> _pushTemplates = new Dictionary<NotificationTemplates, string[]>
        {
            { NotificationTemplates.DailyReward, new[] { "737f401a-3e49-4b2b-8f45-58c17cccea25" } }
        };

        /// <summary>
        /// The getter returns an empty string when nothing is stored. Setting null or an empty
        /// string deletes the key, so "absent" and "empty" read back the same.
        /// </summary>
        public string PushUserId
        {
            get => ObscuredPrefs.GetString("PushUserId", string.Empty);
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    ObscuredPrefs.DeleteKey("PushUserId");
                    return;
                }
                ObscuredPrefs.SetString("PushUserId", value);
            }
        }

        /// <summary>
        /// Same storage rule as PushUserId, under the "PushToken" key.
        /// </summary>
        public string PushToken
        {
            get => ObscuredPrefs.GetString("PushToken", string.Empty);
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    ObscuredPrefs.DeleteKey("PushToken");
                    return;
                }
                ObscuredPrefs.SetString("PushToken", value);
            }
        }

        public int EarnedNeuronAmount { get; set; }

        /// <summary>
        /// Hooks the game events on enable and removes them on disable, so a disabled component
        /// does not react to user-data or privacy events.
        /// </summary>
        private void OnEnable()
        {
            RegisterGameEvents();
        }

        private void OnDisable()
        {
            UnregisterGameEvents();
        }
        
        /// <summary>
        /// Keeps the analytics controller and picks the id pair by Debug.isDebugBuild. The early
        /// return stops the release pair from replacing the debug pair.
        /// </summary>
        public OneSignalManager(Game.Controllers.AnalyticsController analyticsController)
        {
            _analyticsController = analyticsController;
            
            if (Debug.isDebugBuild)
            {
                _oneSignalAppId = "YOUR_ONESIGNAL_DEBUG_APP_ID";
                _googleSenderId = "YOUR_GOOGLE_DEBUG_SENDER_ID";
                return;
            }
            _oneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
            _googleSenderId = "YOUR_GOOGLE_SENDER_ID";
        }
        
        /// <summary>
        /// Auto-prompt is off, so starting the SDK shows no permission dialog.
        /// SetRequiresUserPrivacyConsent(true) makes the SDK wait for UserDidProvideConsent before
        /// it does its work. InFocusDisplaying(Notification) still shows pushes while the app is in
        /// the foreground. The log level is verbose for the console and none for on-screen alerts.
        /// </summary>
        private void InitializeOneSignal()
        {
            CreaLogManager.Instance.Log(LogLevels.Notification, "One Signal Initializing", "OneSignalController");
            OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);
            var init = OneSignal.StartInit(_oneSignalAppId, _googleSenderId);
            init.Settings(new Dictionary<string, bool>
                {
                    { OneSignal.kOSSettingsAutoPrompt, false },
                    { OneSignal.kOSSettingsInAppLaunchURL, true }
                })
                .SetRequiresUserPrivacyConsent(true)
                .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification)
                .HandleNotificationReceived(HandleNotificationReceived)
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();
        }

        /// <summary>
        /// Only logs the incoming body; nothing is forwarded to listeners for a received
        /// notification.
        /// </summary>
        private void HandleNotificationReceived(OSNotification notification)
        {
            CreaLogManager.Instance.Log(LogLevels.Notification, "Notification Received", "OneSignalController");
            var payload = notification.payload;
            var message = payload.body;
            CreaLogManager.Instance.Log(LogLevels.Debug, $"HandleNotificationReceived Message > {message}", "OneSignalController");
            var messageParams = payload.additionalData;
        }
        
        /// <summary>
        /// Order of effects: first the body goes to the static OnNotificationOpen, then the
        /// optional "message_id" goes to the instance OnNotificationOpened, and last the tapped
        /// action is logged.
        /// </summary>
        private void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            CreaLogManager.Instance.Log(LogLevels.Notification, "NotificationOpened", "OneSignalController");
            var payload = result.notification.payload;
            var messageParams = payload.additionalData;
            var message = payload.body;
            var actionId = result.action.actionID;
 
            CreaLogManager.Instance.Log(LogLevels.Debug, $"HandleNotificationOpened Message > {message}", "OneSignalController");
            FireOnNotificationOpen(message);

            if (messageParams != null)
            {
                if (messageParams.ContainsKey("message_id"))
                {
                    // additionalData holds objects, so the id is turned into text with ToString
                    // before it is passed on.
                    var pushMessageId = messageParams["message_id"].ToString();
                    OnNotificationOpened?.Invoke(pushMessageId);
                }
            }
            if (actionId != null)
            {
                // "__DEFAULT__" is the SDK's action id for a tap on the notification itself rather
                // than on one of its buttons.
                if (actionId == "__DEFAULT__")
                {
                    Debug.LogError("No button clicked!");
                }
                else
                {
                    Debug.LogError("Pressed ButtonId > " + actionId);
                }
            }
        }
        
        /// <summary>
        /// Once the SDK reports that consent was given, later calls are ignored. A later decline
        /// from the privacy popup therefore does not withdraw consent through this path.
        /// </summary>
        private void UserAcceptedConsent(bool isAccepted)
        {
            if (IsUserProvidedConsent())
            {
                return;
            }
            OneSignal.UserDidProvideConsent(isAccepted);
        }
        
        private bool IsUserProvidedConsent()
        {
            return OneSignal.UserProvidedConsent();
        }
        
        /// <summary>
        /// Rebuilds the in-memory map from scratch, checking each enum value under its own pref
        /// key. For DailyReward the key is "OnlinePushDelivery_UserId_DailyReward". An empty stored
        /// string means there is no record, and that template is left out.
        /// </summary>
        private void InitializeOnlinePushDeliveries()
        {
            _onlinePushDeliveries = new Dictionary<NotificationTemplates, OnlinePushDelivery>();
            foreach (NotificationTemplates notificationTemplate in Enum.GetValues(typeof(NotificationTemplates)))
            {
                var push = ObscuredPrefs.GetString(string.Format("{0}_{1}_{2}", "OnlinePushDelivery", "UserId", notificationTemplate), string.Empty);
                if (!string.IsNullOrEmpty(push))
                {
                    // The string constructor parses the stored JSON, so a malformed value throws
                    // here and stops the loop.
                    _onlinePushDeliveries.Add(notificationTemplate, new OnlinePushDelivery(push));
                    
                }
            }
        }

        private void SaveOnlinePushDeliveries()
        {
            // Loops over a copied list because SaveOnlinePushDelivery writes back into
            // _onlinePushDeliveries. Writing to the dictionary during a live enumeration would
            // invalidate the enumerator.
            foreach (var onlinePushDelivery in new List<KeyValuePair<NotificationTemplates, OnlinePushDelivery>>(_onlinePushDeliveries))
            {
                SaveOnlinePushDelivery(onlinePushDelivery.Key, onlinePushDelivery.Value);
            }
        }
        
        /// <summary>
        /// Inserts or replaces the record in memory, then writes the serialized form of the stored
        /// entry to ObscuredPrefs under the same key that InitializeOnlinePushDeliveries reads.
        /// </summary>
        private void SaveOnlinePushDelivery(NotificationTemplates notificationTemplate, OnlinePushDelivery onlinePushDelivery)
        {
            CreaLogManager.Instance.Log(LogLevels.Debug, $"SaveOnlinePushDelivery NotificationTemplate > {notificationTemplate}", "OneSignalController");
            if (!_onlinePushDeliveries.ContainsKey(notificationTemplate))
            {
                _onlinePushDeliveries.Add(notificationTemplate, onlinePushDelivery);
            }
            else
            {
                _onlinePushDeliveries[notificationTemplate] = onlinePushDelivery;
            }
            
            string key = string.Format("{0}_{1}_{2}", "OnlinePushDelivery", "UserId", notificationTemplate);
            string value = _onlinePushDeliveries[notificationTemplate].Serialize();
            ObscuredPrefs.SetString(key, value);
        }

        /// <summary>
        /// Iterates a snapshot of the keys because DeleteOnlinePushDelivery removes entries from
        /// the dictionary.
        /// </summary>
        private void DeleteOnlinePushDeliveries()
        {
            foreach (var notificationTemplate in new List<NotificationTemplates>(_onlinePushDeliveries.Keys))
            {
                DeleteOnlinePushDelivery(notificationTemplate);
            }
        }
        
        /// <summary>
        /// Templates with no record are skipped silently by DeleteOnlinePushDelivery.
        /// </summary>
        private void DeleteOnlinePushDeliveries(NotificationTemplates[] notificationTemplates)
        {
            foreach (NotificationTemplates notificationTemplate in notificationTemplates)
            {
                DeleteOnlinePushDelivery(notificationTemplate);
            }
        }
        
        /// <summary>
        /// Removes the record from both the dictionary and ObscuredPrefs, so a template without a
        /// record does nothing here.
        /// </summary>
        private void DeleteOnlinePushDelivery(NotificationTemplates notificationTemplate)
        {
            if (!_onlinePushDeliveries.ContainsKey(notificationTemplate))
            {
                return;
            }
            CreaLogManager.Instance.Log(LogLevels.Debug, $"DeleteOnlinePushDelivery NotificationTemplate > {notificationTemplate}", "OneSignalController");

            _onlinePushDeliveries.Remove(notificationTemplate);
            
            string key = string.Format("{0}_{1}_{2}", "OnlinePushDelivery", "UserId", notificationTemplate);
            ObscuredPrefs.DeleteKey(key);
        }
        
        /// <summary>
        /// Reschedules every stored record, using its SentAt as the new delay from now. Each
        /// success replaces the stored record with the new notification id.
        /// </summary>
        private void ScheduleOnlinePushDeliveries()
        {
            foreach (KeyValuePair<NotificationTemplates,OnlinePushDelivery> onlinePushDelivery in _onlinePushDeliveries)
            {
                ScheduleOnlinePushDelivery(onlinePushDelivery.Key, onlinePushDelivery.Value.SentAt);
            }
        }

        /// <summary>
        /// sentAt is a delay counted from the moment of the call, not a point in time, and zero or
        /// negative delays fail right away without a request. Example: TimeSpan.FromHours(24)
        /// becomes a push sent 24 hours after now. If that succeeds, a record with the returned id
        /// and the same 24-hour span is saved.
        /// </summary>
        private void ScheduleOnlinePushDelivery(NotificationTemplates notificationTemplate, TimeSpan sentAt, Action<bool, string> actionToInvoke = null)
        {
            if (sentAt <= TimeSpan.Zero)
            {
                actionToInvoke.SafeInvoke(false, string.Empty);
                return;
            }
            CreaLogManager.Instance.Log(LogLevels.Debug, $"ScheduleOnlinePushDelivery NotificationTemplate > {notificationTemplate}", "OneSignalController");
            // Picks a random index from 0 up to the array length, exclusive of the length, so any
            // id in the template's list can be chosen.
            var notificationTemplateId = _pushTemplates[notificationTemplate][Random.Range(0, _pushTemplates[notificationTemplate].Length)];
            SchedulePushNotificationFromTemplate(notificationTemplateId, sentAt, (isSuccess, notificationId) =>
            {
                if (isSuccess)
                {
                    SaveOnlinePushDelivery(notificationTemplate, new OnlinePushDelivery(notificationId, sentAt));
                }
                actionToInvoke.SafeInvoke(isSuccess, notificationId);
            });
        }
        
        /// <summary>
        /// Sends one server cancel request per stored template. Each record is deleted only when
        /// its own request succeeds.
        /// </summary>
        private void CancelOnlinePushDeliveries()
        {
            foreach (KeyValuePair<NotificationTemplates,OnlinePushDelivery> onlinePushDelivery in _onlinePushDeliveries)
            {
                CancelOnlinePushDelivery(onlinePushDelivery.Key);
            }
        }
        
        /// <summary>
        /// Gathers the notification ids of the listed templates that have records and cancels them
        /// in a single server request.
        /// </summary>
        private void CancelOnlinePushDeliveries(NotificationTemplates[] notificationTemplates, Action<bool> actionToInvoke = null)
        {
            List<string> notificationIds = new List<string>();
            foreach (NotificationTemplates notificationTemplate in notificationTemplates)
            {
                if (_onlinePushDeliveries.ContainsKey(notificationTemplate))
                {
                    CreaLogManager.Instance.Log(LogLevels.Debug, $"CancelOnlinePushDelivery NotificationTemplate > {notificationTemplate}", "OneSignalController");
                    notificationIds.Add(_onlinePushDeliveries[notificationTemplate].NotificationId);    
                }
            }
            
            // nothing to cancel
            if (notificationIds.Count <= 0)
            {
                actionToInvoke.SafeInvoke(false);
                return;
            }
            
            // On success every listed template is deleted. Listed templates that never had a
            // record are skipped by DeleteOnlinePushDelivery.
            CancelMultiplePushNotificationViaServer(notificationIds, (isSuccess) =>
            {
                if (isSuccess)
                {
                    DeleteOnlinePushDeliveries(notificationTemplates);
                }
                actionToInvoke.SafeInvoke(isSuccess);
            });
        }

        /// <summary>
        /// Reports false without a request when the template has no record. The record is kept if
        /// the server cancel fails, so the cancel can be tried again.
        /// </summary>
        private void CancelOnlinePushDelivery(NotificationTemplates notificationTemplate, Action<bool> actionToInvoke = null)
        {
            if (!_onlinePushDeliveries.ContainsKey(notificationTemplate))
            {
                actionToInvoke.SafeInvoke(false);
                return;
            }
            CreaLogManager.Instance.Log(LogLevels.Debug, $"CancelOnlinePushDelivery NotificationTemplate > {notificationTemplate}", "OneSignalController");
            
            CancelPushNotificationViaServer(_onlinePushDeliveries[notificationTemplate].NotificationId, (isSuccess) =>
            {
                if (isSuccess)
                {
                    DeleteOnlinePushDelivery(notificationTemplate);
                }
                actionToInvoke.SafeInvoke(isSuccess);
            });
        }

        /// <summary>
        /// The pref flag only turns true after the subscription observer sees a subscribed state.
        /// Until then, each call asks the SDK to subscribe again and raises
        /// OnRegisterCompleted(true).
        /// </summary>
        public void RegisterForPushNotifications()
        {
            // Already Subscribed, return
            if (ObscuredPrefs.GetBool(NotificationsRegisteredPref, false))
            {
                CreaLogManager.Instance.Log(LogLevels.Debug, "RegisterForPushNotifications -> Already Subscribed!", "OneSignalController");
                return;
            }

            SetSubscription(true);
            OnRegisterCompleted?.Invoke(true);
        }
        
        /// <summary>
        /// On acceptance, reads the SDK's current subscription state to store the player id and
        /// token. If either is empty, its pref key is deleted rather than kept.
        /// </summary>
        private void OnPromptForPushNotificationsResponse(bool accepted)
        {
            CreaLogManager.Instance.Log(LogLevels.Debug, $"OnPromptForPushNotificationsResponse > {accepted}", "OneSignalController");
            if (!accepted)
            {
                FireOnNotificationPrompt(false, string.Empty, string.Empty);
                return;
            }
            var permissionStatus = OneSignal.GetPermissionSubscriptionState();
            PushUserId = permissionStatus.subscriptionStatus.userId;
            PushToken = permissionStatus.subscriptionStatus.pushToken;
            CreaLogManager.Instance.Log(LogLevels.Debug, $"OneSignal UserId: {PushUserId} User Token: {PushToken}", "OneSignalController");
            FireOnNotificationPrompt(true, PushUserId, PushToken);
        }
        
        /// <summary>
        /// Passes the flag straight to the SDK; the resulting change reaches
        /// OnSubscriptionObserver.
        /// </summary>
        public void SetSubscription(bool status)
        {
            OneSignal.SetSubscription(status);
        }

        /// <summary>
        /// Builds a payload with English contents, targets only the stored player id, and sets a
        /// UTC send time. Example: a 90-minute delay gives a TotalSeconds of 5400, so send_after is
        /// the current UTC time plus 5400 seconds. ToUniversalTime sets Kind to Utc, so the "U"
        /// format, which converts to universal time itself, does not shift the time a second time.
        /// </summary>
        public void SchedulePushNotification(string message, TimeSpan delay, Action<bool, string> actionToInvoke = null)
        {
            CreaLogManager.Instance.Log(LogLevels.Debug, $"SchedulePushNotification Message > {message}", "OneSignalController");
            if (string.IsNullOrEmpty(PushUserId))
            {
                CreaLogManager.Instance.Log(LogLevels.Error, "SchedulePushNotification PushUserId Empty", "OneSignalController");
                actionToInvoke.SafeInvoke(false, string.Empty);
                return;
            }
            
            var notificationData = new Dictionary<string, object>
            {
                {"contents", new Dictionary<string, string> {{"en", message}}},
                { "include_player_ids", new List<string>{PushUserId} },
                {"send_after", DateTime.Now.ToUniversalTime().AddSeconds(delay.TotalSeconds).ToString("U", CultureInfo.InvariantCulture)}
            };
            SendPushNotification(notificationData, actionToInvoke);
        }

        /// <summary>
        /// Same targeting and send_after rule as SchedulePushNotification, but the message text
        /// comes from the OneSignal template named by templateId instead of "contents".
        /// </summary>
        public void SchedulePushNotificationFromTemplate(string templateId, TimeSpan delay, Action<bool, string> actionToInvoke = null)
        {
            CreaLogManager.Instance.Log(LogLevels.Debug, $"SchedulePushNotificationFromTemplate Template Id > {templateId}", "OneSignalController");
            if (string.IsNullOrEmpty(PushUserId))
            {
                CreaLogManager.Instance.Log(LogLevels.Error, "SchedulePushNotificationFromTemplate PushUserId Empty", "OneSignalController");
                actionToInvoke.SafeInvoke(false, string.Empty);
                return;
            }
            DateTime notificationDelay = DateTime.Now;
            var notificationData = new Dictionary<string, object>
            {
                { "template_id", templateId },
                { "include_player_ids", new List<string>{ PushUserId } },
                { "send_after", notificationDelay.ToUniversalTime().AddSeconds(delay.TotalSeconds).ToString("U", CultureInfo.InvariantCulture) }
            };
            SendPushNotification(notificationData, actionToInvoke);
        }

        /// <summary>
        /// A success response counts only if it carries an "id" key. A success without one, and any
        /// failure response, report (false, "") to the caller.
        /// </summary>
        private void SendPushNotification(Dictionary<string, object> notificationData, Action<bool, string> actionToInvoke = null)
        {
            // Make a request with the Notification Data.
            OneSignal.PostNotification(notificationData, (successResponse =>
            {
                bool hasValue = successResponse.TryGetValue("id", out object notificationId);
                actionToInvoke.SafeInvoke(hasValue, hasValue ? notificationId.ToString() : string.Empty);
            }), (failresponse =>
            {
                actionToInvoke.SafeInvoke(false, string.Empty);
            }));
        }

        /// <summary>
        /// Log-only handlers that match the PostNotification success and failure callback shape.
        /// </summary>
        private void OnPostNotificationSuccess(Dictionary<string, object> response)
        {
            CreaLogManager.Instance.Log(LogLevels.Debug, "Push Scheduled", "OneSignalController");
        }

        private void OnPostNotificationFailure(Dictionary<string, object> response)
        {
            CreaLogManager.Instance.Log(LogLevels.Error, "Can't send Push Notification", "OneSignalController");
        }
        
        /// <summary>
        /// Schedules through the game's own server instead of the SDK. The id comes from the
        /// "notificationId" field of the response body, and any unsuccessful response reports
        /// (false, "").
        /// </summary>
        private void SendPushNotificationViaServer(string templateId, string sendAfter = "", Action<bool, string> actionToInvoke = null)
        {
            if (string.IsNullOrEmpty(PushUserId))
            {
                CreaLogManager.Instance.Log(LogLevels.Error, "SendPushNotificationViaServer PushUserId Empty", "OneSignalController");
                actionToInvoke.SafeInvoke(false, string.Empty);
                return;
            }
            NotificationRequestHelper.SendNotification(templateId, PushUserId, sendAfter, (request, response) =>
            {
                if (response.IsSuccessful())
                {
                    var notificationId = JSONObject.Parse(response.DataAsText)["notificationId"].Str;
                    CreaLogManager.Instance.Log(LogLevels.Debug, $"SendPushNotificationViaServer Notification Id > {notificationId}", "OneSignalController");
                    actionToInvoke.SafeInvoke(true, notificationId);
                    return;
                }
                CreaLogManager.Instance.Log(LogLevels.Error, "SendPushNotificationViaServer Error", "OneSignalController");
                actionToInvoke.SafeInvoke(false, string.Empty);
            });
        }
        
        /// <summary>
        /// Asks the SDK to remove this app's notifications that are currently shown on the device.
        /// </summary>
        private void ClearAllNotifications()
        {
            OneSignal.ClearOneSignalNotifications();
        }

        /// <summary>
        /// Needs a stored PushUserId even though only the notification id is sent, so a cancel
        /// cannot run after unsubscribing. The callback receives exactly the response's
        /// IsSuccessful result.
        /// </summary>
        private void CancelPushNotificationViaServer(string notificationId, Action<bool> actionToInvoke = null)
        {
            if (string.IsNullOrEmpty(PushUserId))
            {
                CreaLogManager.Instance.Log(LogLevels.Error, "CancelPushNotificationViaServer PushUserId Empty", "OneSignalController");
                actionToInvoke.SafeInvoke(false);
                return;
            }
            NotificationRequestHelper.CancelNotification(notificationId, (request, response) =>
            {
                var isSuccess = response.IsSuccessful();
                CreaLogManager.Instance.Log(LogLevels.Debug, $"CancelPushNotificationViaServer Success > {isSuccess} - {notificationId}", "OneSignalController");
                actionToInvoke.SafeInvoke(isSuccess);
            });
        }

        /// <summary>
        /// Batch form of CancelPushNotificationViaServer: one request carries all ids, and one
        /// success flag covers all of them.
        /// </summary>
        private void CancelMultiplePushNotificationViaServer(List<string> notificationIds, Action<bool> actionToInvoke = null)
        {
            if (string.IsNullOrEmpty(PushUserId))
            {
                CreaLogManager.Instance.Log(LogLevels.Error, "CancelMultiplePushNotificationViaServer PushUserId Empty", "OneSignalController");
                actionToInvoke.SafeInvoke(false);
                return;
            }
            NotificationRequestHelper.CancelNotificationMultiple(notificationIds, (request, response) =>
            {
                var isSuccess = response.IsSuccessful();
                CreaLogManager.Instance.Log(LogLevels.Debug, $"CancelMultiplePushNotificationViaServer Success > {isSuccess}", "OneSignalController");
                actionToInvoke.SafeInvoke(isSuccess);
            });
        }
        
        /// <summary>
        /// The null check covers a UserDataManager that was not injected. PrivacyPolicyAccepted is
        /// a static event and is hooked either way.
        /// </summary>
        private void RegisterGameEvents()
        {
            if (_userDataManager != null)
            {
                _userDataManager.UserDataLoaded += OnUserDataLoaded;
            }

            UserAgreementPopupView.PrivacyPolicyAccepted += OnPrivacyPolicyAccepted;
        }

        private void UnregisterGameEvents()
        {
            if (_userDataManager != null)
            {
                _userDataManager.UserDataLoaded -= OnUserDataLoaded;
            }
            
            UserAgreementPopupView.PrivacyPolicyAccepted -= OnPrivacyPolicyAccepted;
        }
        
        /// <summary>
        /// The order matters: the delivery map is built before the SDK starts, so the map exists
        /// before any SDK callback arrives. The success flag is not checked, so all three steps run
        /// on every load.
        /// </summary>
        public void OnUserDataLoaded(bool success)
        {
            InitializeOnlinePushDeliveries();
            InitializeOneSignal();
            RegisterNotificationEvents();
        }
        
        private void OnPrivacyPolicyAccepted(bool isAccepted)
        {
            UserAcceptedConsent(isAccepted);
        }
        
        private void RegisterNotificationEvents()
        {
            // User data can load more than once; the observers are attached only once.
            UnregisterNotificationEvents();
            OneSignal.permissionObserver += OnPermissionObserver;
            OneSignal.subscriptionObserver += OnSubscriptionObserver;
        }

        private void UnregisterNotificationEvents()
        {
            OneSignal.permissionObserver -= OnPermissionObserver;
            OneSignal.subscriptionObserver -= OnSubscriptionObserver;
        }

        /// <summary>
        /// Only logs the permission change. Stored ids and flags are updated solely by the
        /// subscription observer.
        /// </summary>
        private void OnPermissionObserver(OSPermissionStateChanges stateChanges)
        {
            OSNotificationPermission fromStatus = stateChanges.from.status;
            OSNotificationPermission toStatus = stateChanges.to.status;
            CreaLogManager.Instance.Log(LogLevels.Debug, $"OnPermissionObserver -> State Change From Status > {fromStatus} <-> {toStatus}", "OneSignalController");
        }
        
        /// <summary>
        /// This is where PushUserId, PushToken and the registered flag get updated from the SDK. An
        /// unsubscribed state stores empty strings, which deletes both pref keys, so later schedule
        /// and cancel calls fail fast.
        /// </summary>
        private void OnSubscriptionObserver(OSSubscriptionStateChanges stateChanges)
        {
            var fromSubscribed = stateChanges.from.subscribed;
            var toSubscribed = stateChanges.to.subscribed;
            CreaLogManager.Instance.Log(LogLevels.Debug, $"OnSubscriptionObserver -> State Change From Subscribed > {fromSubscribed} <-> {toSubscribed}", "OneSignalController");
            
            PushUserId = toSubscribed ? stateChanges.to.userId : string.Empty;
            PushToken = toSubscribed ? stateChanges.to.pushToken : string.Empty;
            
            CreaLogManager.Instance.Log(LogLevels.Debug, $"OnSubscriptionObserver -> State Change From Push UserId > {stateChanges.from.userId} <-> {stateChanges.to.userId} - " +
                                                                        $"Push Token > {stateChanges.from.pushToken} <-> {stateChanges.to.pushToken}", "OneSignalController");
            
            // Keeps the flag in step with the SDK, so RegisterForPushNotifications tries again
            // after an unsubscribe.
            ObscuredPrefs.SetBool(NotificationsRegisteredPref, toSubscribed);
            // Broadcasts after the prefs are written, so listeners that read PushUserId or
            // PushToken see the new values.
            FireOnNotificationSubscribe(fromSubscribed, toSubscribed, PushUserId, PushToken);
        }
        
        private void FireOnNotificationSubscribe(bool fromSubscribed, bool toSubscribed, string pushUserId, string pushToken)
        {
            OnNotificationSubscribe?.Invoke(fromSubscribed, toSubscribed, pushUserId, pushToken);
        }

        private void FireOnNotificationPrompt(bool isAccepted, string pushUserId, string pushToken)
        {
            OnNotificationPrompt?.Invoke(isAccepted, pushUserId, pushToken);
        }

        private void FireOnNotificationOpen(string notifBody)
        {
            OnNotificationOpen?.Invoke(notifBody);
        }

        private void FireRewardReceivedOnNotificationOpen(int reward)
        {
            RewardReceivedOnNotificationOpen?.Invoke(reward);
        }

        /// <summary>
        /// Each value is used as a key in _pushTemplates and, through its name, in the pref key of
        /// its saved record. Renaming a value leaves its old saved record unread.
        /// </summary>
        public enum NotificationTemplates : byte
        {
            DailyReward
        }
    }

    /// <summary>
    /// SentAt holds the scheduling delay the push was created with, not a clock time.
    /// RescheduleOnlinePushDeliveries reuses it as the next delay.
    /// </summary>
    [Serializable]
    public class OnlinePushDelivery
    {
        public string NotificationId { get; set; }

        public TimeSpan SentAt { get; set; }

        public OnlinePushDelivery()
        {
        }

        public OnlinePushDelivery(string notificationId, TimeSpan sentAt)
        {
            NotificationId = notificationId;
            SentAt = sentAt;
        }

        /// <summary>
        /// Parses the JSON written by Serialize; invalid input throws from Deserialize.
        /// </summary>
        public OnlinePushDelivery(string jsonResponse)
        {
            Deserialize(jsonResponse);
        }
        
        /// <summary>
        /// SentAt is written with TimeSpan's default constant format, which TimeSpan.Parse reads
        /// back. Example: a 24-hour span is stored as "sentAt":"1.00:00:00".
        /// </summary>
        public string Serialize()
        {
            JSONObject onlinePushDelivery = new JSONObject();
            onlinePushDelivery.Add("notificationId", NotificationId);
            onlinePushDelivery.Add("sentAt", SentAt.ToString());
            
            return onlinePushDelivery.ToString();
        }

        /// <summary>
        /// TimeSpan.Parse throws a FormatException if the stored "sentAt" text is not a valid span.
        /// </summary>
        public void Deserialize(string jsonResponse)
        {
            JSONObject jsonObject = JSONObject.Parse(jsonResponse);
            NotificationId = jsonObject["notificationId"].Str;
            SentAt = TimeSpan.Parse(jsonObject["sentAt"].Str);
        }
    }
}
