// Build scene 2: the main menu (profile, play, badges, settings) and its popups.
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.General;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Injection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    public static class MainMenuScene
    {
        public static void Build()
        {
            var installer = Context<MainMenuInstaller>();
            var camera = MainCamera(new Vector3(0, 0, -10), 9.6f);
            EventSystem();
            var controller = Obj("MainMenuController", null, typeof(MainMenuController)).GetComponent<MainMenuController>();
            Obj("DebugHelperController", null, typeof(DebugHelperController)); // what the debug options reach
            controller.LevelScene = SceneType.Game;
            installer.MainMenuController = controller;
            installer.ScheduledPopupsController = Obj("ScheduledPopupsController", null, typeof(ScheduledPopupsController)).GetComponent<ScheduledPopupsController>();

            var canvas = Canvas("Canvas", camera, 0);
            var popups = Obj("Popups", Canvas("PopupCanvas", camera, 10)).transform;

            // Popups, in drawing order: the dimmer first (ProcessWillBeDeletedPopup expects the
            // settings at sibling index 2 and moves them under the dimmer).
            var dimmer = installer.Dimmer = Dimmer<Dimmer>("Dimmer", popups);
            // This must stay between the dimmer and the settings so that the settings keep sibling
            // index 2.
            installer.ContinuePopupView = ContinuePopup(popups);
            var settings = installer.SettingsView = Settings(popups);
            // Prompts and Offers are internal because the game scene builds the same popups; a
            // change here changes both scenes.
            var (changeUserName, newVersion) = Prompts(popups);
            installer.ChangeUserNameView = changeUserName;
            installer.NewVersionView = newVersion;
            var offers = Offers(popups);
            installer.LoginFailedPopupView = offers.LoginFailed;
            installer.PaymentFailedPopup = offers.PaymentFailed;
            installer.PaymentSuccessPopup = offers.PaymentSuccess;
            installer.NoAdsPopupView = offers.NoAds;
            installer.NoInternetPopupView = offers.NoInternet;
            installer.GenericPopup = Popup<GenericPopup>("GenericPopup", popups);

            // Each string passed to Set is the receiving view's own field name, so it has to
            // follow any rename of that field.
            var deleting = installer.ProcessWillBeDeletedPopup = Popup<ProcessWillBeDeletedPopup>("ProcessWillBeDeletedPopup", popups);
            Set(deleting, "_yesButton", Button("TutorialYesButton", deleting.transform, null, -200, -400));
            Set(deleting, "_noButton", Button("TutorialNoButton", deleting.transform, null, 200, -400));
            Set(deleting, "_cancelButton", Button("TutorialCancelButton", deleting.transform, null, 380, 580, 120, 120));

            var login = installer.LoginFacebookPopUp = Popup<LoginFacebookPopUp>("LoginFacebookPopUp", popups);
            Set(login, "_loginButton", Button("FacebookPopupLoginButton", login.transform, null, 0, -300));
            Set(login, "_guestButton", Button("GuestButton", login.transform, null, 0, -480));
            var notification = installer.NotificationGenericPopup = Popup<NotificationGenericPopup>("NotificationGenericPopup", popups);
            Set(notification, "_yesButton", Button("NotificationYesButton", notification.transform, null, -200, -400));
            Set(notification, "_noButton", Button("NotificationNoButton", notification.transform, null, 200, -400));
            var rateUs = installer.RateUsGenericPopup = Popup<RateUsGenericPopup>("RateUsGenericPopup", popups);
            Set(rateUs, "_yesButton", Button("RateUsYesButton", rateUs.transform, null, -200, -400));
            Set(rateUs, "_noButton", Button("RateUsNoButton", rateUs.transform, null, 200, -400));
            UserAgreement(popups);

            // The menu itself; MainMenuController finds the avatar and the no-ads button by path.
            var ui = UI("UI", canvas, 0, 0, 1080, 1920, typeof(MainMenuView));
            Set(controller, "_mainMenuView", ui.GetComponent<MainMenuView>());
            var profile = UI("Profile", UI("UpperView", ui.transform, 0, 760, 1080, 400).transform, 0, 0, 1000, 300).transform;
            // The five steps nest in this order, and together with the Avatar node they form the
            // path the controller looks up, so renaming or reordering any of them breaks that
            // lookup.
            var avatarPath = profile;
            foreach (var step in new[] { "ProfileBannerHolder", "ProfileBanner", "Mask", "AvatarHolder", "AvatarMask" })
                avatarPath = UI(step, avatarPath, 0, 0, 200, 200).transform;
            UI("Avatar", avatarPath, -380, 0, 200, 200, typeof(Image));
            Set(controller, "_userNameInputField", Label("UserName", profile, "", 0, 40, 500, 100));
            Set(controller, "_changeUserNameButton", Button("ChangeUserNameButton", profile, null, 0, -80, 300, 100));
            Set(controller, "_facebookLoginButton", Button("FacebookLoginButton", ui.transform, controller.FacebookLoginClicked, 0, 480));
            // The no-ads button opens the offer popup directly, not through the controller.
            Set(controller, "_noAdsButton", Button("NoAdsButton", ui.transform, offers.NoAds.Show, -380, 480, 240, 140));
            Button("PlayButton", ui.transform, controller.PlayButtonClicked, 0, 0, 500, 220);
            Button("SettingsButton", ui.transform, settings.Show, 380, 480, 240, 140);
            var rateUsButton = Add<RateUsButtonView>(Button("RateUsButton", ui.transform, null, 380, -600, 240, 140).gameObject);
            Set(rateUsButton, "_notificationBadge", Label("RateUsDot", rateUsButton.transform, "•", 100, 50, 40, 40).gameObject);
            Add<LogoAnimator>(Button("LogoButton", ui.transform, null, 0, 300, 600, 200).gameObject);
            UI("Version", ui.transform, 0, -920, 600, 60, typeof(TextMeshProUGUI), typeof(VersionTextView));
            Badges(canvas, ui.transform, dimmer);

            FillBlanks(controller.gameObject);
        }

        private static ContinuePopupView ContinuePopup(Transform popups)
        {
            var popup = Popup<ContinuePopupView>("ContinuePopup", popups);
            foreach (var (name, field, y) in new[] { ("ContinueButton", "_continueButton", 0f), ("NewGameButton", "_newGameButton", -200f) })
            {
                var button = Button(name, popup.transform, null, 0, y);
                // The popup holds the ObtelioButton, not the Button. The Button's click is
                // forwarded to it with null event data, so its click handler gets no pointer
                // information.
                var oneShot = Add<ObtelioButton>(button.gameObject);
                button.onClick.AddListener(() => oneShot.OnPointerClick(null));
                Set(popup, field, oneShot);
            }
            Button("ContinueCancelButton", popup.transform, popup.CancelContinueButtonClicked, 380, 580, 120, 120);
            return popup;
        }

        private static SettingsView Settings(Transform popups)
        {
            var settings = Popup<SettingsView>("SettingsPopup", popups);
            var t = settings.transform;
            settings.SettingsBackPanel = UI("BackPanel", t, 0, 0, 900, 1300);
            settings.SocialMediaPanel = (RectTransform)UI("SocialMedia", t, 0, -500, 900, 160).transform;
            // The order of this array sets the left-to-right order of the link buttons.
            var links = new (string, UnityAction)[]
            {
                ("FacebookLinkButton", settings.FacebookLinkClicked), ("YoutubeLinkButton", settings.YoutubeLinkClicked),
                ("TwitterLinkButton", settings.TwitterLinkClicked), ("InstagramLinkButton", settings.InstagramLinkClicked),
                ("WebLinkButton", settings.WebLinkClicked),
            };
            // The x positions run -360, -180, 0, 180, 360, so the five 160-wide buttons fit inside
            // the 900-wide panel.
            for (var i = 0; i < links.Length; i++)
                Button(links[i].Item1, settings.SocialMediaPanel, links[i].Item2, -360 + 180 * i, 0, 160, 140);
            settings.RestorePurchaseButton = Button("RestorePurchasesButton", t, settings.RestorePuchasesButtonClicked, 0, -320).gameObject;
            Set(settings, "_notificationToggle", Toggle("NotificationToggle", t, 0, 420));
            AudioToggles(t, 280);
            Button("TutorialButton", t, settings.TutorialButtonClicked, 0, 0);
            Button("ResetSpeedLevelButton", t, settings.ResetSpeedLevelButtonClicked, 0, -160);
            Button("PrivacyPolicyLinkButton", t, settings.PrivacyPolicyButtonClicked, -220, -380, 400, 80);
            Button("UserAgreementLinkButton", t, settings.UserAgreementButtonClicked, 220, -380, 400, 80);
            Button("SettingsCloseButton", t, settings.Hide, 380, 580, 120, 120);
            return settings;
        }

        private static void Badges(Transform canvas, Transform menu, Dimmer dimmer)
        {
            // A slide panel pulled up from below the screen; its content is shown while it is open.
            var panel = UI("BadgesPanel", canvas, 0, -1700, 1080, 1500, typeof(SlidePanel), typeof(Draggable), typeof(BadgesView));
            var slide = panel.GetComponent<SlidePanel>();
            slide.Vertical = true;
            slide.TargetOffset = new Vector2(0, 1500);
            slide.Draggable = panel.GetComponent<Draggable>();
            var content = UI("Content", panel.transform, 0, 0, 1080, 1500);
            slide.ContentGameObject = content;
            var scroll = UI("SnappingScroll", content.transform, 0, 0, 1080, 1100, typeof(HorizontalSnappingScroll));
            var pages = UI("Pages", scroll.transform, 0, 0, 1080, 1100);
            // One page per rank, placed 1080 apart. This is integer division, so any remainder of
            // badges gets no page; for example, 23 badges at 5 per rank give 4 pages.
            for (var i = 0; i < CommonScene.BadgeCount / GameRules.BadgesPerRank; i++) UI("Page" + i, pages.transform, 1080 * i, 0, 1080, 1100);
            Set(scroll.GetComponent<HorizontalSnappingScroll>(), "_content", pages.transform);
            var view = panel.GetComponent<BadgesView>();
            Set(view, "_dimmer", dimmer);
            Set(view, "_snappingScroll", scroll.GetComponent<HorizontalSnappingScroll>());
            // Only one rank's worth of badge views is built, in rows of five: column i % 5 gives x
            // from -360 to 360 in steps of 180, and row i / 5 gives y 300, 50, -200 and so on. For
            // example, badge index 7 sits at (0, 50).
            Set(view, "_badgeViews", Many(GameRules.BadgesPerRank, i => Badge("Badge" + (i + 1), scroll.transform, -360 + 180 * (i % 5), 300 - 250 * (i / 5))));
            var indicator = UI("PageIndicator", content.transform, 0, -620, 600, 60, typeof(SnappingScrollPageIndicator)).GetComponent<SnappingScrollPageIndicator>();
            indicator.SnappingScroll = scroll.GetComponent<HorizontalSnappingScroll>();
            indicator.ActiveColors = new[] { Color.white };
            indicator.InactiveColor = Color.gray;
            indicator.ElementPrefab = UI("Dot", indicator.transform, 0, 0, 40, 40, typeof(Image)).GetComponent<Image>();
            // The dot is only the template for page dots, so it is hidden here and never shows as
            // a page itself.
            indicator.ElementPrefab.gameObject.SetActive(false);
            var notificationBadge = UI("NotificationBadge", panel.transform, 420, 780, 80, 80, typeof(Image));
            UI("Count", notificationBadge.transform, 0, 0, 80, 80, typeof(TextMeshProUGUI));
            Set(view, "_notificationBadge", notificationBadge);
            Button("NextRankButton", content.transform, view.NextRank, 440, 0, 120, 200);
            Button("PrevRankButton", content.transform, view.PrevRank, -440, 0, 120, 200);
            // Close always shuts the panel, while the menu's badges button toggles it.
            Button("BadgesCloseButton", content.transform, () => slide.State = false, 440, 650, 120, 120);
            Button("BadgesButton", menu, slide.Toggle, -380, -600, 240, 140);
            // The content starts hidden because the panel starts closed.
            content.SetActive(false);
        }

        /// <summary>A badge slot: its icon, and a locked face (the stars still needed) or an unlocked one.</summary>
        private static BadgeView Badge(string name, Transform parent, float x, float y)
        {
            var badge = UI(name, parent, x, y, 160, 200, typeof(BadgeView)).GetComponent<BadgeView>();
            Set(badge, "_icon", UI("Icon", badge.transform, 0, 20, 140, 140, typeof(Image)).GetComponent<Image>());
            var locked = UI("Locked", badge.transform, 0, -80, 160, 40);
            Set(badge, "_lockedGameObject", locked);
            Set(badge, "_remainingStarText", UI("StarsNeeded", locked.transform, 0, 0, 160, 40, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(badge, "_unlockedGameObject", Label("Unlocked", badge.transform, name + " unlocked", 0, -80, 160, 40).gameObject);
            return badge;
        }

        /// <summary>Shows itself after Common until it is accepted (the menu and the first game both hold it).</summary>
        internal static UserAgreementPopupView UserAgreement(Transform popups)
        {
            var agreement = Popup<UserAgreementPopupView>("UserAgreementPopup", popups, true);
            Button("AcceptButton", agreement.transform, agreement.AcceptButtonClicked, 0, -450);
            Button("PrivacyPolicyButton", agreement.transform, agreement.PrivacyPolicyButtonClicked, -220, -250, 400, 80);
            Button("UserAgreementButton", agreement.transform, agreement.UserAgreementButtonClicked, 220, -250, 400, 80);
            return agreement;
        }

        /// <summary>
        /// Groups the offer popups so that each scene can hand them to its installer one by one.
        /// </summary>
        internal class OfferPopups
        {
            public NoAdsPopupView NoAds;
            public NoInternetPopupView NoInternet;
            public PaymentSuccessPopup PaymentSuccess;
            public PaymentFailedPopup PaymentFailed;
            public LoginFailedPopupView LoginFailed;
        }

        /// <summary>The name and update prompts the menu and the game both hold.</summary>
        internal static (ChangeUserNameView, NewVersionView) Prompts(Transform popups)
        {
            var name = Popup<ChangeUserNameView>("ChangeUserNameView", popups);
            Set(name, "_backButton", Button("ChangeNameBackButton", name.transform, null, -200, -400));
            Set(name, "_okeyButton", Button("ChangeNameOkButton", name.transform, null, 200, -400));
            // The input field shows typed text only through its textComponent, so the label must
            // be assigned before the field is used.
            var input = UI("UserNameInput", name.transform, 0, 0, 700, 140, typeof(Image), typeof(InputField)).GetComponent<InputField>();
            input.textComponent = Label("Text", input.transform, "", 0, 0, 700, 140);
            Set(name, "_inputField", input);
            Set(name, "_normalColor", Color.white);
            Set(name, "_errorColor", Color.red);
            var version = Popup<NewVersionView>("NewVersionView", popups);
            Set(version, "_updateNowButton", Button("UpdateNowButton", version.transform, null, 0, -300));
            Set(version, "_laterButton", Button("LaterButton", version.transform, null, 0, -480));
            return (name, version);
        }

        /// <summary>The no-ads offer (sliding up from the bottom) and the popups drawn above it.</summary>
        internal static OfferPopups Offers(Transform popups)
        {
            // The no-ads popup is created first, so the result popups it opens are later siblings
            // and draw above it.
            var p = new OfferPopups
            {
                NoAds = Popup<NoAdsPopupView>("NoAdsPopup", popups),
                NoInternet = Popup<NoInternetPopupView>("NoInternetPopup", popups),
                PaymentSuccess = Popup<PaymentSuccessPopup>("PaymentSuccessPopup", popups),
                PaymentFailed = Popup<PaymentFailedPopup>("PaymentFailedPopup", popups),
                LoginFailed = Popup<LoginFailedPopupView>("LoginFailedPopup", popups),
            };
            Button("NoInternetCloseButton", p.NoInternet.transform, p.NoInternet.CloseClicked, 0, -400);
            Button("PaymentSuccessCloseButton", p.PaymentSuccess.transform, p.PaymentSuccess.CloseClicked, 0, -400);
            Button("PaymentFailedCloseButton", p.PaymentFailed.transform, p.PaymentFailed.CloseClicked, 0, -400);
            Button("LoginFailedCloseButton", p.LoginFailed.transform, p.LoginFailed.CloseClicked, 0, -400);
            var noAds = p.NoAds;
            noAds.speed = 360f;
            // The no-ads popup opens these three popups itself, so they must come from the same
            // group.
            Set(noAds, "_paymentSuccessPopup", p.PaymentSuccess);
            Set(noAds, "_paymentFailedPopup", p.PaymentFailed);
            Set(noAds, "_noInternetPopupView", p.NoInternet);
            Set(noAds, "_noAdsButton", Button("BuyButton", noAds.transform, noAds.BuyClicked, 0, -300));
            Set(noAds, "_cancelButton", Button("NoAdsCloseButton", noAds.transform, noAds.Hide, 380, 580, 120, 120));
            Set(noAds, "_loadingIcon", UI("LoadingIcon", noAds.transform, 0, -100, 120, 120, typeof(Image)).transform);
            Set(noAds, "_priceText", Label("Price", noAds.transform, "", 0, 100));
            return p;
        }

        /// <summary>A switch: a button whose click flips its VisualToggle.</summary>
        internal static VisualToggle Toggle(string name, Transform parent, float x, float y)
        {
            // The button's click is the only thing that flips the toggle.
            var button = Button(name, parent, null, x, y, 200, 100);
            var toggle = Add<VisualToggle>(button.gameObject);
            button.onClick.AddListener(toggle.Toggle);
            return toggle;
        }

        internal static void AudioToggles(Transform parent, float y)
        {
            var view = UI("AudioToggles", parent, 0, y, 900, 120, typeof(AudioTogglesView)).GetComponent<AudioTogglesView>();
            // The three toggles sit at x -300, 0 and 300 inside the 900-wide row.
            view.MusicToggle = Toggle("MusicToggle", view.transform, -300, 0);
            view.SoundToggle = Toggle("SoundToggle", view.transform, 0, 0);
            view.VibrationToggle = Toggle("VibrationToggle", view.transform, 300, 0);
        }
    }
}
