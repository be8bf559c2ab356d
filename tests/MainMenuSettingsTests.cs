/*
 * Checks the main menu and its settings by clicking UI objects by name and looking at stored
 * prefs, the recorded URLs and push calls, the purchase flow and which objects are active. The
 * helpers find objects even when inactive (Named), test visibility (Shown), list the open popups
 * by type and read toggle states. Restart relaunches a scene so a test can check what survives a
 * run. Several tests prepare prefs, or a server config file, in a callback that runs before the
 * common setup.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using Player;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The main menu around the game: badges, settings, rate us, update prompt, agreement, prompts, no-ads, push and audio.</summary>
    public class MainMenuSettingsTests
    {
        /// <summary>
        /// Passing true includes inactive objects, so hidden buttons and labels can be found; First
        /// throws if no object has the name.
        /// </summary>
        private static GameObject Named(string name) => Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).First(g => g.name == name);
        /// <summary>
        /// Without the include-inactive flag only active objects are searched, and
        /// activeInHierarchy also rules out objects under hidden parents.
        /// </summary>
        private static bool Shown(string name) => Object.FindObjectsOfType<GameObject>().Any(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// Gives type names in the order Unity returns them, so tests comparing against a
        /// one-element array also assert that no other popup is open.
        /// </summary>
        private static List<string> Popups() => Object.FindObjectsOfType<Popup>().Select(p => p.GetType().Name).ToList();
        private static bool Toggle(string name) => Object.FindObjectsOfType<VisualToggle>().First(t => t.name == name).State;

        /// <summary>
        /// Asserts that the click found its target, then lets the game run for wait seconds
        /// (default 1) so the UI can react.
        /// </summary>
        private static void Click(Session session, string name, float wait = 1f)
        {
            Assert.Null(session.Click(name));
            session.Wait(wait);
        }

        /// <summary>
        /// Relaunches the scene; the tests rely on stored prefs surviving the relaunch, and
        /// beforeCommon runs ahead of the shared setup.
        /// </summary>
        private static Session Restart(string scene = "MainMenu", System.Action beforeCommon = null) => Play.Relaunch(scene, beforeCommon);

        [Fact]
        public void Badges_page_by_rank_unlock_by_total_stars_and_opening_clears_the_new_badge_counter()
        {
            // With 35 stars, three badges are unlocked; having checked up to badge 1 leaves 3 - 1
            // = 2 new ones on the counter.
            var session = Play.StartAtMainMenu(() => { ObscuredPrefs.SetLong("TotalStars", 35); ObscuredPrefs.SetInt("LastCheckedBadge", 1); });
            Assert.True(Shown("NotificationBadge"));
            Assert.Equal("2", Named("Count").GetComponent<TextMeshProUGUI>().text);

            Click(session, "BadgesButton");
            Assert.False(Shown("NotificationBadge"));
            // Badge 4 stays locked, as its label shows it needs 40 stars.
            Assert.Equal(new[] { true, true, true, false }, Enumerable.Range(1, 4).Select(i => Named("Badge" + i).transform.Find("Unlocked").gameObject.activeSelf));
            Assert.Equal("40", Named("Badge4").GetComponentInChildren<TextMeshProUGUI>(true).text);
            // Opening the page records the highest unlocked badge (3) as checked, which clears the
            // counter.
            Assert.Equal(3, ObscuredPrefs.GetInt("LastCheckedBadge"));

            Click(session, "NextRankButton");
            Assert.Equal("240", Named("Badge1").GetComponentInChildren<TextMeshProUGUI>(true).text);
            var dots = Named("PageIndicator").GetComponentsInChildren<Image>().Where(i => i.name != "Dot").ToList();
            // There are five rank pages, and the second dot turns white while the second page is
            // open.
            Assert.Equal(5, dots.Count);
            Assert.Equal(Color.white, dots[1].color);
            Click(session, "PrevRankButton");
            // Two presses from page two still show the first page, so a press on the first page
            // stays there.
            Click(session, "PrevRankButton");
            Assert.Equal("40", Named("Badge4").GetComponentInChildren<TextMeshProUGUI>(true).text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void Settings_toggles_outlive_the_run_links_open_speed_level_resets_and_the_tutorial_restarts()
        {
            var session = Play.StartAtMainMenu(() => ObscuredPrefs.SetInt("MaxAchievedSpeedLevel", 7));
            Click(session, "SettingsButton");
            Click(session, "MusicToggle", 0.1f);
            Click(session, "VibrationToggle", 0.1f);
            Click(session, "WebLinkButton", 0.1f);
            Click(session, "ResetSpeedLevelButton", 0.1f);
            Assert.Equal("http://www.raldadex.net", Application.OpenedUrls.Last());
            // The stored maximum of 7 is reset to 0.
            Assert.Equal(0, ObscuredPrefs.GetInt("MaxAchievedSpeedLevel"));

            session = Restart();
            Click(session, "SettingsButton");
            // Music and vibration were switched off before the relaunch and stay off; sound was
            // never touched and stays on.
            Assert.False(Toggle("MusicToggle"));
            Assert.True(Toggle("SoundToggle"));
            Assert.False(Toggle("VibrationToggle"));

            Click(session, "TutorialButton");
            Assert.Contains("ProcessWillBeDeletedPopup", Popups());
            // Confirming opens the game scene in tutorial mode and clears the blocked-block
            // tutorial flag, so that tutorial plays again.
            Click(session, "TutorialYesButton");
            Assert.True(session.RunUntil(() => session.ActiveScene == "Game", 10f));
            Assert.Equal(GameMode.Tutorial, Play.Resolve<GameData>().GameMode.Value);
            Assert.False(ObscuredPrefs.GetBool("BlockedBlockTutorialCompleted"));
        }

        [Fact]
        public void Rate_us_dot_shows_from_the_first_badge_until_clicked_and_the_version_is_shown()
        {
            // Ten stars earn the first badge, which is what makes the rate-us dot appear.
            var session = Play.StartAtMainMenu(() => ObscuredPrefs.SetLong("TotalStars", 10));
            Assert.True(Shown("RateUsDot"));
            Assert.Equal("1.0.0", Named("Version").GetComponent<TextMeshProUGUI>().text);
            Click(session, "RateUsButton");
            Assert.False(Shown("RateUsDot"));
            Assert.Equal("market://details?id=com.raldadex.pliq", Application.OpenedUrls.Last());
            // After clicking, the dot stays hidden across a relaunch.
            Restart();
            Assert.False(Shown("RateUsDot"));
        }

        /// <summary>Whoever runs the game server announces a newer version, required or not.</summary>
        private static void NewerConfig(bool required)
        {
            // A unique temp file per call keeps configs from separate calls apart; the environment
            // variable points the server at the newest one.
            var file = Path.Combine(Path.GetTempPath(), "config-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, "{\"version\":\"1\",\"latest_version\":\"1.1.0\",\"required\":" + (required ? "true" : "false") + ",\"rankingUpdateFrequency\":5}");
            System.Environment.SetEnvironmentVariable("GAME_CONFIG_FILE", file);
        }

        [Fact]
        public void Update_prompt_from_the_server_later_is_remembered_for_that_version_and_a_required_one_has_no_way_past()
        {
            // The static flag is cleared so the prompt may show again within this process.
            NewVersionView.IsShowed = false;
            // Tutorials done and the agreement accepted keep other popups from appearing ahead of
            // the update prompt.
            Play.NewDevice(() => { ObscuredPrefs.SetBool("BasicTutorialCompleted", true); ObscuredPrefs.SetBool("BlockedBlockTutorialCompleted", true); ObscuredPrefs.SetInt("UserAgreementAccepted", 1); });
            var session = Restart(beforeCommon: () => NewerConfig(false));
            Assert.Contains("NewVersionView", Popups());
            Click(session, "LaterButton");
            Assert.DoesNotContain("NewVersionView", Popups());
            // Later stores the offered version, and the next launch with that same version skips
            // the prompt.
            Assert.Equal("1.1.0", ObscuredPrefs.GetString("VersionControl"));

            NewVersionView.IsShowed = false;
            Restart(beforeCommon: () => NewerConfig(false));
            Assert.DoesNotContain("NewVersionView", Popups());

            // A required update hides Later, and the prompt returns even after moving on to the
            // game scene.
            session = Restart(beforeCommon: () => NewerConfig(true));
            Assert.Contains("NewVersionView", Popups());
            Assert.False(Shown("LaterButton"));
            Click(session, "UpdateNowButton");
            Assert.Equal("market://details?id=com.raldadex.pliq", Application.OpenedUrls.Last());
            Click(session, "PlayButton");
            Assert.True(session.RunUntil(() => session.ActiveScene == "Game", 10f));
            session.Wait(1f);
            Assert.Contains("NewVersionView", Popups());
            Assert.False(Shown("LaterButton"));
        }

        [Fact]
        public void The_user_agreement_shows_on_a_first_run_and_accepting_stores_it_and_starts_push()
        {
            // Starting straight in the game scene on a fresh device still shows the agreement
            // first.
            var session = Play.Start("Game");
            Assert.Contains("UserAgreementPopupView", Popups());
            // Consent is only given to the push service once the user accepts.
            Assert.DoesNotContain("UserDidProvideConsent True", OneSignal.Calls);
            Click(session, "AcceptButton");
            Assert.Equal(1, ObscuredPrefs.GetInt("UserAgreementAccepted"));
            Assert.DoesNotContain("UserAgreementPopupView", Popups());
            Assert.Contains("UserDidProvideConsent True", OneSignal.Calls);
            Assert.True(session.RunUntil(() => OneSignal.GetPermissionSubscriptionState().subscriptionStatus.subscribed, 2f));
            Assert.True(ObscuredPrefs.GetBool("NotificationSubscribed"));
        }

        [Fact]
        public void Badge_threshold_prompts_show_one_after_another_and_declining_stores_no_subscription()
        {
            var userData = new UserData { userId = "1", userName = "Guest" };
            // One badge over the rate-us threshold brings up the whole queue of prompts in one
            // launch.
            userData.userProgress.badgeCount = GameRules.RateUsPopupBadgeCount + 1;
            var session = Play.StartAtMainMenu(() => ObscuredPrefs.SetString("USER_DATA", JsonMapper.ToJson(userData)));
            // The prompts come one at a time: login, then notifications, then rate us, each
            // appearing only after the one before is answered.
            Assert.Equal(new[] { "LoginFacebookPopUp" }, Popups());
            Click(session, "GuestButton");
            Assert.Equal(new[] { "NotificationGenericPopup" }, Popups());
            Click(session, "NotificationNoButton");
            Assert.Equal(new[] { "RateUsGenericPopup" }, Popups());
            Click(session, "RateUsNoButton");
            Assert.Empty(Popups());
            Assert.Equal(1, ObscuredPrefs.GetInt("RateUsAsked"));
            Assert.False(ObscuredPrefs.GetBool("NotificationSubscribed"));
            // The processed badge count is stored, so a relaunch with the same count shows no
            // prompts.
            Assert.Equal(userData.userProgress.badgeCount, ObscuredPrefs.GetInt("LastProcessedBadgeCount"));

            Restart();
            Assert.Empty(Popups());
        }

        [Fact]
        public void No_ads_fails_unpaid_succeeds_paid_and_sends_offline_players_to_the_no_internet_popup()
        {
            var session = Play.StartAtMainMenu();
            Click(session, "NoAdsButton");
            Assert.Equal("$0.99", Named("Price").GetComponent<Text>().text);
            // Without a paid test purchase, buying fails and shows only the failure popup.
            Click(session, "BuyButton");
            Assert.Equal(new[] { "PaymentFailedPopup" }, Popups());
            Click(session, "PaymentFailedCloseButton");

            var published = 0;
            MessageBroker.Default.Receive<PurchaseSuccess>().Subscribe(_ => published++);
            // Marks the next test purchase as paid.
            UnityPurchasing.TestPaid = true;
            Click(session, "NoAdsButton");
            Click(session, "BuyButton");
            Assert.Equal(new[] { "PaymentSuccessPopup" }, Popups());
            // One success publishes exactly one PurchaseSuccess message.
            Assert.Equal(1, published);
            Assert.Equal("pliq_credits_removeads", Play.Resolve<UserDataManager>().UserData.purchasedProducts.productId);
            Assert.False(Shown("NoAdsButton"));
            // After the purchase, ad cells are no longer allowed.
            Assert.False(Play.Resolve<AdData>().CheckAdShowRequirements(InGameAdTypes.AdBlock));
            Click(session, "PaymentSuccessCloseButton");

            Application.SetInternetReachability(NetworkReachability.NotReachable);
            // The button was hidden by the purchase, so it is shown again here to test the offline
            // path.
            Named("NoAdsButton").SetActive(true);
            Click(session, "NoAdsButton");
            Assert.Equal(new[] { "NoInternetPopupView" }, Popups());
        }

        [Fact]
        public void Push_follows_the_settings_and_the_pause_toggle_which_shows_the_stored_choice_each_time()
        {
            // Deleting the accepted flag brings the agreement back so accepting it can subscribe
            // to push.
            var session = Play.StartAtMainMenu(() => ObscuredPrefs.DeleteKey("UserAgreementAccepted"));
            bool Subscribed() => OneSignal.GetPermissionSubscriptionState().subscriptionStatus.subscribed;
            Click(session, "AcceptButton");
            Assert.True(session.RunUntil(Subscribed, 2f));
            Click(session, "SettingsButton");
            Assert.True(Toggle("NotificationToggle"));
            Click(session, "NotificationToggle");
            Assert.False(Subscribed());
            Click(session, "NotificationToggle");
            Assert.True(Subscribed());
            // Three toggles leave push off: off, on, off.
            Click(session, "NotificationToggle");
            Click(session, "SettingsCloseButton");

            Click(session, "PlayButton");
            Assert.True(session.RunUntil(() => Play.Level != null && Play.Level.Faller != null, 10f));
            Click(session, "PauseButton");
            // The pause menu shows the stored choice, off, rather than a default.
            Assert.False(Toggle("NotificationToggle"));
            Click(session, "NotificationToggle");
            Assert.True(Subscribed());
            Assert.Equal("SetSubscription True", OneSignal.Calls.Last(c => c.StartsWith("SetSubscription")));
            Click(session, "NotificationToggle");
            Click(session, "ResumeButton");
            // Subscribed meanwhile from the debug panel: the pause menu shows it when it opens again.
            Assert.Null(Program.Execute(session, "option RegisterNotification"));
            Assert.True(Subscribed());
            Click(session, "PauseButton");
            Assert.True(Toggle("NotificationToggle"));

            // A push scheduled from the debug panel on a German device is sent for two minutes on, in the invariant form.
            var culture = CultureInfo.CurrentCulture;
            // Schedules under a German culture, then restores the culture in the finally block so
            // other code is unaffected.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Null(Program.Execute(session, "option ScheduleNotification")); }
            finally { CultureInfo.CurrentCulture = culture; }
            var post = System.Text.Json.JsonDocument.Parse(OneSignal.Calls.Last(c => c.StartsWith("PostNotification ")).Substring("PostNotification ".Length));
            // The send time must parse in the invariant form and fall 60 to 180 seconds from now,
            // around the two minutes the debug option schedules.
            var sendAfter = System.DateTime.Parse(post.RootElement.GetProperty("send_after").GetString(), CultureInfo.InvariantCulture);
            Assert.InRange((sendAfter - System.DateTime.UtcNow).TotalSeconds, 60, 180);
        }

        [Fact]
        public void Effects_pause_with_the_game_volumes_fade_while_paused_and_only_the_settings_outlive_the_run()
        {
            var session = Play.StartGame();
            var audio = Play.Resolve<AudioManager>();
            // Eleven requests leave ten one-shot sources, as the next assert checks, so the effect
            // sources stop at ten.
            for (var i = 0; i < 11; i++) audio.Play(AudioClipType.RowExplode12, true);
            Click(session, "PauseButton", 0.1f);
            var effects = audio.GetComponents<AudioSource>().Where(s => !s.loop).ToList();
            Assert.Equal(10, effects.Count);
            Assert.All(effects, s => Assert.False(s.isPlaying));
            session.Wait(1f);
            // One second into the pause, the master volume has faded below 0.05.
            Assert.True(audio.MasterVolume.Value < 0.05f);
            Click(session, "SoundToggle");
            // Turning sound off while paused mutes every effect source.
            Assert.All(effects, s => Assert.Equal(0f, s.volume));
            Click(session, "ResumeButton");
            // Resuming brings the master volume back to 1, compared to three decimals.
            Assert.Equal(1f, audio.MasterVolume.Value, 3);

            Click(session, "PauseButton");
            Restart();
            audio = Play.Resolve<AudioManager>();
            // After a relaunch the master and ambient volumes are back to 1, while the effect
            // volume stays at 0 because the sound setting was stored.
            Assert.Equal(1f, audio.MasterVolume.Value);
            Assert.Equal(0f, audio.EffectVolume.Value);
            Assert.Equal(1f, audio.AmbientVolume.Value);
        }
    }
}
