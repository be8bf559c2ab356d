/*
 * Pause popup. Show pauses the level and fades audio out, passing itself to both, and listens for
 * purchase completion so it can hide the No Ads button once a purchase is recorded; Hide undoes
 * the pause, the fade and the listener. A notification toggle mirrors a NotificationSubscribed
 * flag stored in ObscuredPrefs. On a real change it either registers for OneSignal push
 * notifications or turns the subscription off, then saves the new flag.
 */
using System;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Notification;
using Assets.Scripts.Payment;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.PauseMenu
{
    public class PauseMenuView : Popup
    {
        private LevelManager _levelManager;
        private AudioFadeManager _audioFadeManager;
        private UserDataManager _userDataManager;
        private OneSignalManager _oneSignalManager;

        [SerializeField]
        private VisualToggle _notificationToggle;

        private bool _notificationsRegistered;

        [Inject]
        public void Initialize(LevelManager levelManager, AudioFadeManager audioFadeManager, UserDataManager userDataManager, OneSignalManager oneSignalManager)
        {
            _levelManager = levelManager;
            _audioFadeManager = audioFadeManager;
            _userDataManager = userDataManager;
            _oneSignalManager = oneSignalManager;
            
            gameObject.SetActive(false);

            // The cached flag lets the toggle handler ignore callbacks that report the state
            // already stored.
            _notificationsRegistered = ObscuredPrefs.GetBool("NotificationSubscribed");
            _notificationToggle.OnToggle += b =>
            {
                if(_notificationsRegistered == b) return;
                
                Debug.Log("=========> Notification Toggle => " + b);
                if (b)
                {   
                    // Subscribing goes through the manager, while unsubscribing calls the
                    // OneSignal SDK directly. Either way, the flag is saved right after the call.
                    _oneSignalManager.RegisterForPushNotifications();
                    ObscuredPrefs.SetBool("NotificationSubscribed", true);
                }
                else
                {
                    OneSignal.SetSubscription(false);
                    ObscuredPrefs.SetBool("NotificationSubscribed", false);
                }

                _notificationsRegistered = b;
            };
        }

        private void OnDestroy()
        {
            // Restores audio and drops the purchase handler if the popup is destroyed while still
            // open, since Hide would never run.
            _audioFadeManager.FadeIn(this);
            PurchaseManager.PurchaseCompletedEvent -= OnPaymentSuccess;
        }

        public override void Show()
        {
            // The flag is re-read each time the popup opens, so the toggle matches what is stored.
            _notificationsRegistered = ObscuredPrefs.GetBool("NotificationSubscribed");
            _notificationToggle.State = _notificationsRegistered;
            
            base.Show();
            HideNoAds();
            
            _levelManager.SetPaused(this, true);
            _audioFadeManager.FadeOut(this);
            // The handler is added on each Show and removed in Hide. A purchase that completes
            // while paused hides the No Ads button at once, and failed purchases are ignored.
            PurchaseManager.PurchaseCompletedEvent += OnPaymentSuccess;
        }

        private void OnPaymentSuccess(bool success)
        {
            if (!success) return;
            HideNoAds();
        }

        public override void Hide()
        {
            base.Hide();
            PurchaseManager.PurchaseCompletedEvent -= OnPaymentSuccess;

            _levelManager.SetPaused(this, false);

            _audioFadeManager.FadeIn(this);
        }

        private void HideNoAds()
        {
            try
            {
                // Any non-empty purchased product id counts as owning No Ads, and the button is
                // found by its scene path under PopupCanvas. Exceptions, such as those from a
                // missing PopupCanvas or missing user data, are swallowed and the button is left
                // as it is.
                if (_userDataManager.UserData.purchasedProducts != null && !string.IsNullOrEmpty(_userDataManager.UserData.purchasedProducts.productId))
                {
                    Debug.Log("Purchased: NoAd purchased");
                    var noAdsButton = GameObject.Find("PopupCanvas").transform.Find("Popups/PausePopup/Buttons/NoAdsButton");
                    if (noAdsButton != null)
                    {
                        noAdsButton.gameObject.SetActive(false);
                    }
                }
            }
            catch (System.Exception)
            {
            }
           
        }
    }
}
