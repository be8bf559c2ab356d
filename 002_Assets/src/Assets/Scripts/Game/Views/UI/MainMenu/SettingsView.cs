/*
 * Bottom settings popup with links, a speed-level reset, a tutorial entry, purchase restore and a
 * push-notification toggle. The notification choice is stored in ObscuredPrefs under
 * "NotificationSubscribed" and mirrored in a field; Show reloads it before setting the toggle.
 * Show and Hide slide the social media panel up from, and back down to, one panel height below its
 * resting position with elastic DOTween sequences. Show also sets the current screen to Settings.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Notification;
using Assets.Scripts.Payment;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    public class SettingsView : BottomPopup
    {
        public RectTransform SocialMediaPanel;
        public GameObject RestorePurchaseButton;
        public GameObject SettingsBackPanel;
        [SerializeField] private VisualToggle _notificationToggle;

        private GameData _gameData;
        private UserDataManager _userDataManager;
        private TutorialData _tutorialData;
        private ScreenData _screenData;
        private Sequence _sequence;
        private PurchaseManager _purchaseManager;

        /// <summary>
        /// Resting y of the social media panel, read once in Initialize before any Show. Both
        /// slides move between this value and this value minus the panel height.
        /// </summary>
        private float _socialMediaPanelDefaultY;
        private ProcessWillBeDeletedPopup _processWillBeDeletedPopup;
        private OneSignalManager _oneSignalManager;
        private bool _notificationsRegistered;

        private const float SocailMediaShowDuration = .5f;
        private const float SocailMediaHideDuration = .5f;
        private const float SocailMediaShowDelay = .5f;

        protected override float FadeOutDelay
        {
            get { return 0.25f; }
        }

        [Inject]
        public void Initialize(GameData gameData, UserDataManager userDataManager, TutorialData tutorialData, ScreenData screenData, ProcessWillBeDeletedPopup processWillBeDeletedPopup, PurchaseManager purchaseManager, OneSignalManager oneSignalManager)
        {
            _oneSignalManager = oneSignalManager;

            _notificationsRegistered = ObscuredPrefs.GetBool("NotificationSubscribed");

            // The restore button is hidden unconditionally here, so the check below always passes
            // and the back panel's height is set to -150.
            RestorePurchaseButton.SetActive(false);
            if (!RestorePurchaseButton.activeSelf)
            {
                var tr = SettingsBackPanel.GetComponent<RectTransform>();
                tr.sizeDelta = new Vector2(tr.sizeDelta.x, -150);
            }

            _gameData = gameData;
            _userDataManager = userDataManager;
            _tutorialData = tutorialData;
            _socialMediaPanelDefaultY = SocialMediaPanel.anchoredPosition.y;
            _processWillBeDeletedPopup = processWillBeDeletedPopup;
            _purchaseManager = purchaseManager;
            _screenData = screenData;

            _notificationToggle.OnToggle += b =>
            {
                // Returning when the new state matches the stored flag means only a real change
                // registers, unsubscribes or rewrites the pref.
                if(_notificationsRegistered == b)
                {
                    return;
                }

                Debug.Log("=========> Notification Toggle => " + b);

                // Turning on registers through the notification manager, while turning off calls
                // SetSubscription(false) directly. Both paths store the new flag so the next Show
                // restores it.
                if (b) 
                {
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

        public void ResetSpeedLevelButtonClicked()
        {
            // Sets the highest reached speed level back to 0.
            _gameData.MaxAchievedSpeedLevel.Value = 0;
        }

        public void FacebookLinkClicked()
        {
            Application.OpenURL("https://www.facebook.com/raldadexco");
        }

        public void YoutubeLinkClicked()
        {
            Application.OpenURL("https://www.youtube.com/raldadexco");
        }

        public void TwitterLinkClicked()
        {
            Application.OpenURL("https://twitter.com/raldadexco");
        }

        public void InstagramLinkClicked()
        {
            Application.OpenURL("https://www.instagram.com/raldadexco");
        }

        public void WebLinkClicked()
        {
            Application.OpenURL("http://www.raldadex.net");
        }

        public void TutorialButtonClicked()
        {
            // The tutorial button only opens the ProcessWillBeDeletedPopup; nothing else happens
            // here.
            _processWillBeDeletedPopup.Show();
        }

        public void RestorePuchasesButtonClicked()
        {
            _purchaseManager.RestorePurchases();
        }

        public void PrivacyPolicyButtonClicked()
        {
            Application.OpenURL("https://raldadex.net/privacy-policy");
        }

        public void UserAgreementButtonClicked()
        {
            Application.OpenURL("https://raldadex.net/user-agreement");
        }

        public override void Show()
        {
            // The flag is reloaded on every show, so the toggle matches the stored value rather
            // than the last value held in memory.
            _notificationsRegistered = ObscuredPrefs.GetBool("NotificationSubscribed");
            _notificationToggle.State = _notificationsRegistered;

            base.Show();
            // The panel starts hidden, one panel height below its resting y; for example, resting
            // y 200 and height 150 put it at 50. After a 0.5 second delay it rises and is
            // reactivated as the tween starts.
            SocialMediaPanel.gameObject.SetActive(false);
            SocialMediaPanel.anchoredPosition = new Vector2(SocialMediaPanel.anchoredPosition.x, _socialMediaPanelDefaultY - SocialMediaPanel.sizeDelta.y);
            // Killing the previous sequence stops a half-finished slide from fighting the new one
            // or deactivating the panel after it is shown.
            _sequence.Kill();
            _sequence = DOTween.Sequence()
                .Append(SocialMediaPanel.DOAnchorPosY(_socialMediaPanelDefaultY, SocailMediaShowDuration).SetDelay(SocailMediaShowDelay).SetEase(Ease.OutElastic).OnStart(() => SocialMediaPanel.gameObject.SetActive(true)));

            _screenData.Screen.Value = ScreenType.Settings;
        }

        public override void Hide()
        {
            base.Hide();
            // Hide first snaps the panel to its resting y so the slide down always starts from the
            // same spot, and deactivates it when the slide ends.
            SocialMediaPanel.anchoredPosition = new Vector2(SocialMediaPanel.anchoredPosition.x, _socialMediaPanelDefaultY);
            _sequence.Kill();
            _sequence = DOTween.Sequence()
                .Append(SocialMediaPanel.DOAnchorPosY(_socialMediaPanelDefaultY - SocialMediaPanel.sizeDelta.y, SocailMediaHideDuration).SetEase(Ease.InElastic))
                .OnComplete(() => SocialMediaPanel.gameObject.SetActive(false));
        }
    }
}
