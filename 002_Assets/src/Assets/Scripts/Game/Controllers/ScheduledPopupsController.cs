/*
 * Queues one-time popups when the user's badge count crosses set thresholds since the last check:
 * Facebook login, notification permission, and rate-us. The last processed badge count and the
 * rate-us flag persist in ObscuredPrefs, so a threshold fires once across sessions. Popups show
 * one at a time, and each popup's hide event dequeues and shows the next. Injection through
 * Initialize must happen before CheckGenericPopupsCondition, since Initialize creates the queue
 * and restores saved state.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Notification;
using Assets.Scripts.Social;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    public class ScheduledPopupsController : MonoBehaviour
    {
        private const string LastProcessedBadgeCountPref = "LastProcessedBadgeCount";
        private  const string LastProcessedStarCountPref = "LastProcessedStarCount";
        private const string RateUsAskedPref = "RateUsAsked";
        
        
        private GameData _gameData;
        private GenericPopup _genericPopup;
        private Views.UI.MainMenu.SettingsView _settingsView;
        private OneSignalManager _oneSignalManager;
        private SocialController _socialController;
        private UserDataManager _userDataManager;
        private LoginFacebookPopUp _loginFacebookPopUp;
        private RateUsGenericPopup _rateUsPopup;
        private NotificationGenericPopup _notificationGenericPopup;

        
        private int _lastProcessedBadgeCount;
        /// <summary>
        /// Holds the badge count from the previous check. The setter writes to ObscuredPrefs only
        /// when the value actually changes.
        /// </summary>
        private int LastProcessedBadgeCount
        {
            get => _lastProcessedBadgeCount;
            set
            {
                if (_lastProcessedBadgeCount == value) return;
                _lastProcessedBadgeCount = value;
                ObscuredPrefs.SetInt(LastProcessedBadgeCountPref, value);
            }
        }

        private int _lastProcessedStarCount;
        /// <summary>
        /// Persisted the same way as the badge count, under its own key.
        /// </summary>
        private int LastProcessedStarCount
        {
            get => _lastProcessedStarCount;
            set
            {
                if (_lastProcessedStarCount == value) return;
                _lastProcessedStarCount = value;
                ObscuredPrefs.SetInt(LastProcessedStarCountPref, value);
            }
        }

        /// <summary>
        /// True once the rate-us popup has been hidden. It is stored as 1 or 0 and read back as
        /// greater than zero.
        /// </summary>
        private bool _rateUsAsked;

        private bool _notificationsRegistered;
        /// <summary>
        /// Holds the popups still waiting to be shown. Only the front one is shown at a time.
        /// </summary>
        private Queue<Popup> _queue;
        
        private bool _appRated;
        private const string AppRatedPref = "RateUsNotified";

        private struct PopupData
        {
            public string Text { get; private set; }
            public GenericPopup.ButtonData Yes { get; private set; }
            public GenericPopup.ButtonData No { get; private set; }

            public PopupData(string text, GenericPopup.ButtonData yes, GenericPopup.ButtonData no)
            {
                Text = text;
                Yes = yes;
                No = no;
            }
        }


        [Inject]
        public void Initialize(GameData gameData, GenericPopup genericPopup, Views.UI.MainMenu.SettingsView settingsView, OneSignalManager oneSignalManager, SocialController socialController, UserDataManager userDataManager, LoginFacebookPopUp loginFacebookPopUp, 
            RateUsGenericPopup rateUsGenericPopup, NotificationGenericPopup notificationGenericPopup)
        {
            _gameData = gameData;
            _genericPopup = genericPopup;
            _settingsView = settingsView;
            _oneSignalManager = oneSignalManager;
            _socialController = socialController;
            _userDataManager = userDataManager;
            _loginFacebookPopUp = loginFacebookPopUp;
            _notificationGenericPopup = notificationGenericPopup;
            _rateUsPopup = rateUsGenericPopup;

            _queue = new Queue<Popup>();

            // Writes straight to the backing fields rather than through the setters, so restoring
            // the values does not write them back to prefs.
            _lastProcessedBadgeCount = ObscuredPrefs.GetInt(LastProcessedBadgeCountPref);
            _lastProcessedStarCount = ObscuredPrefs.GetInt(LastProcessedStarCountPref);
            _rateUsAsked = ObscuredPrefs.GetInt(RateUsAskedPref) > 0;
        }

        public void CheckGenericPopupsCondition()
        {
            _notificationsRegistered = ObscuredPrefs.GetBool("NotificationSubscribed");
            var badgeCount = _userDataManager.UserData.userProgress.badgeCount;
            
            // Fires only when the threshold lies between the previous and current count. For
            // example, with previous 4, current 6 and threshold 5, it is queued; the next check
            // starts from 6 and does not fire again.
            if (LastProcessedBadgeCount < GameRules.FacebookPopupBadgeCount
                && badgeCount >= GameRules.FacebookPopupBadgeCount
                && !_socialController.IsLoggedIn
                && !_userDataManager.UserData.IsFacebookGenericPopupShowed)
            {
                // Subscribing to the hide event chains the queue, so the next popup appears when
                // this one closes.
                _loginFacebookPopUp.OnPopupHided += ShowGenericPopupFromQueue;
                _queue.Enqueue(_loginFacebookPopUp);
            }

            // Integer division counts how many whole intervals each value contains. For example,
            // with an initial count of 3 and an interval of 10, going from 18 to 21 gives 1 < 2,
            // and 21 > 3, so the popup repeats every ten badges.
            if ((LastProcessedBadgeCount < GameRules.NotificationPermissionsPopupInitialBadgeCount
                && badgeCount >= GameRules.NotificationPermissionsPopupInitialBadgeCount) ||
                (LastProcessedBadgeCount / GameRules.NotificationPermissionsPopupIntervalBadgeCount <
                    badgeCount / GameRules.NotificationPermissionsPopupIntervalBadgeCount
                && badgeCount > GameRules.NotificationPermissionsPopupInitialBadgeCount))
            {
                if (!_notificationsRegistered)
                {
                    _notificationGenericPopup.OnPopupHided += ShowGenericPopupFromQueue;
                    _queue.Enqueue(_notificationGenericPopup);
                }
            }

            if (LastProcessedBadgeCount < GameRules.RateUsPopupBadgeCount
                && badgeCount >= GameRules.RateUsPopupBadgeCount 
                && !_rateUsAsked)
            {
                // Marks rate-us as asked, and persists that, before moving on, so it is never
                // queued again.
                _rateUsPopup.OnPopupHided += () =>
                {
                    SetRateUsAsked(true);
                    ShowGenericPopupFromQueue();
                };
                _queue.Enqueue(_rateUsPopup);
            }
            
            // Set only after all three comparisons, so each of them used the previous value.
            LastProcessedBadgeCount = badgeCount;
            
            if (_queue.Count > 0)
            {
                // Shows the first popup. Later ones come from the hide handlers.
                ShowGenericPopupFromQueue();
            }
        }

        private void ShowGenericPopupFromQueue()
        {
            // An empty queue does nothing, which ends the chain.
            if (_queue.Count > 0) _queue.Dequeue().Show();
        }
        
        private void SetRateUsAsked(bool b)
        {
            // Stores 1 or 0 to match the greater-than-zero check in Initialize.
            ObscuredPrefs.SetInt(RateUsAskedPref, b ? 1 : 0);
            _rateUsAsked = b;
        }

        /// <summary>
        /// The setter persists under AppRatedPref only when the value changes.
        /// </summary>
        private bool AppRated
        {
            get => _appRated;
            set
            {
                if (_appRated == value) return;
                _appRated = value;
                ObscuredPrefs.SetBool(AppRatedPref, value);
            }
        }
    }
}
