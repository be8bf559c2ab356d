/*
 * Checks the debug options panel through Program.Execute commands, the analytics events that
 * Firebase and Unity Analytics each record, and the logger's levels on a captured console. Watch
 * records how long both event lists are now and returns a function that gives only the events
 * added since then. Logged requires each service to have received the same expected number of
 * events that start with a given text. Sessions start through Play, and the tests drive them with
 * button clicks and waits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.MainMenu;
using CodeStage.AntiCheat.ObscuredTypes;
using Player;
using UnityEngine;
using Xunit;
using FirebaseEvents = Firebase.Analytics.FirebaseAnalytics;
using UnityEvents = UnityEngine.Analytics.Analytics;

namespace Tests
{
    /// <summary>The debug options panel, the analytics relay and the logger's levels.</summary>
    public class DebugOptionsAnalyticsAndLoggerTests
    {
        /// <summary>What both analytics services were given from now on.</summary>
        private static Func<(List<string> firebase, List<string> unity)> Watch()
        {
            // Each call of the returned function gives every event since Watch, not only those
            // since the previous call, so the counts in Logged are cumulative.
            int f = FirebaseEvents.Events.Count, u = UnityEvents.Events.Count;
            return () => (FirebaseEvents.Events.Skip(f).ToList(), UnityEvents.Events.Skip(u).ToList());
        }

        /// <summary>Each service got exactly `count` events starting so (names and parameters in order).</summary>
        private static void Logged((List<string> firebase, List<string> unity) events, string start, int count = 1)
        {
            // A count of 0 checks that no such event happened, for example no "end {" after a
            // continue with a video.
            Assert.Equal(count, events.firebase.Count(e => e.StartsWith(start)));
            Assert.Equal(count, events.unity.Count(e => e.StartsWith(start)));
        }

        private static void Lose(Session session)
        {
            // Unlike the game-over helper in the account tests, this one doesn't wait for the
            // continue offer; callers wait for it.
            var level = Play.Level;
            var lowest = level.Faller.Blocks.OrderBy(b => b.Coordinate.y).First().Coordinate;
            for (var y = 0; y < lowest.y; y++) level.Interact(new Vector2Int(lowest.x, y));
        }

        // The options panel lists the game's options and sets or calls them.
        [Fact]
        public void Debug_options_are_listed_and_set_or_called_on_the_game()
        {
            var session = Play.StartAtMainMenu();
            var list = Program.Execute(session, "options");
            // Each label shows the option's current value, which is 0 in the menu.
            foreach (var label in new[] { "[Level] Difficulty Multiplier = 0", "[Tutorial] Reset Tutorial", "[Game] Star Count = 0", "[Game] Badge Count = 0",
                "[User] Delete Account", "[User] Delete Local Account", "[Notification] Register Notification", "[Notification] Schedule Notification" })
                Assert.Contains(label, list);

            var events = Watch();
            // Setting the badge to 2 also sets the total stars to exactly the threshold GameRules
            // gives for badge 2.
            Assert.StartsWith("[Game] Badge Count", Program.Execute(session, "option badgecount 2"));
            var gameData = Play.Resolve<GameData>();
            Assert.Equal(GameRules.GetTotalStarsRequiredForBadge(2), gameData.TotalStarCount.Value);
            Assert.Equal(2, gameData.Badge);
            Assert.Null(Program.Execute(session, "option ResetTutorial"));
            Assert.False(Play.Resolve<TutorialData>().BasicTutorialCompleted.Value);
            Assert.Null(Program.Execute(session, "option RegisterNotification"));
            // Registering notifications shows up as a push_notification_enable event in both
            // services.
            Logged(events(), "push_notification_enable {}");
            Assert.True(ObscuredPrefs.HasKey("USER_DATA"));
            // DeleteLocalAccount removes only the device copy; the key is checked before and
            // after.
            Assert.Null(Program.Execute(session, "option DeleteLocalAccount"));
            Assert.False(ObscuredPrefs.HasKey("USER_DATA"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void Difficulty_multiplier_follows_the_level_of_the_scene()
        {
            var session = Play.StartAtMainMenu();
            // No level in the menu: it reads 0 and a write is dropped.
            Assert.StartsWith("[Level] Difficulty Multiplier = 0:", Program.Execute(session, "option DifficultyMultiplier 2"));

            Assert.Null(session.Click("PlayButton"));
            Assert.True(session.RunUntil(() => Play.Level != null && Play.Level.Faller != null, 10f));
            // The multiplier that was written shows up as the level's Interval.
            Assert.StartsWith("[Level] Difficulty Multiplier = 2.5:", Program.Execute(session, "option DifficultyMultiplier 2.5"));
            Assert.Equal(2.5f, Play.Level.Interval);
        }

        // Game events reach Firebase and Unity Analytics through the combined manager.
        [Fact]
        public void A_restarted_game_reports_its_end_and_a_new_start_to_both_services()
        {
            var session = Play.StartGame();
            var events = Watch();
            Assert.Null(session.Click("PauseButton"));
            // The restart must report one end with trigger game_restart and zero rounds and
            // speedups, followed by one new start.
            Assert.Null(session.Click("RestartButton"));
            session.Wait(1f);
            Logged(events(), "end {mode=Classic, stars=0, score=0, duration=");
            Logged(events(), "start {mode=Classic}");
            Assert.Contains("trigger=game_restart, round_count=0, speedup_count=0}", events().firebase.Single(e => e.StartsWith("end")));
            Assert.Contains("trigger=game_restart, round_count=0, speedup_count=0}", events().unity.Single(e => e.StartsWith("end")));
        }

        /// <summary>A game lost at its first piece, up to the continue offer.</summary>
        private static (Session, Func<(List<string>, List<string>)>) LoseFirstRound()
        {
            var session = Play.StartGame();
            var events = Watch();
            Lose(session);
            // By the time the continue offer shows, a resume event with a duration has been
            // logged.
            Assert.True(session.RunUntil(() => Session.FindButton("WatchVideoButton") != null, 10f));
            Logged(events(), "resume {duration=");
            return (session, events);
        }

        [Fact]
        public void A_continue_with_a_video_reports_its_impression_and_result()
        {
            var (session, events) = LoseFirstRound();
            Assert.Null(session.Click("WatchVideoButton"));
            // Item2 is the Unity Analytics list; the test waits until the ad_traffic event reaches
            // it.
            Assert.True(session.RunUntil(() => events().Item2.Any(e => e.StartsWith("ad_traffic")), 10f));
            Logged(events(), "ad_video_impression {providerName=UnityAds, rewarded=True, mode=Classic, duration=");
            Logged(events(), "ad_traffic {providerName=UnityAds, rewarded=True, mode=Classic, duration=");
            // Continuing with a video doesn't end the game.
            Logged(events(), "end {", 0);
        }

        [Fact]
        public void A_lost_game_ends_once_and_its_replay_swallows_the_start()
        {
            var (session, events) = LoseFirstRound();
            Assert.Null(session.Click("WatchAdCloseButton"));
            Assert.True(session.RunUntil(() => Session.FindButton("ReplayButton") != null, 10f));
            // Closing the offer ends the game once, with trigger game_lost.
            Logged(events(), "end {mode=Classic, stars=");
            Assert.Contains("trigger=game_lost", events().Item1.Single(e => e.StartsWith("end")));
            Assert.Null(session.Click("ReplayButton"));
            session.Wait(2f);
            Logged(events(), "game_start_with_replay {mode=Classic}");
            // The replay reports game_start_with_replay instead of start, and the end count stays
            // at one.
            Logged(events(), "start {", 0);
            Logged(events(), "end {");
        }

        [Fact]
        public void Menu_screens_toggles_facebook_and_a_paid_purchase_are_reported()
        {
            var session = Play.StartAtMainMenu();
            var events = Watch();
            Assert.Null(session.Click("SettingsButton"));
            Assert.Null(session.Click("MusicToggle"));
            Assert.Null(session.Click("MusicToggle"));
            Assert.Null(session.Click("SettingsCloseButton"));
            Assert.Null(session.Click("BadgesButton"));
            // Settings is no screen event; the music crossing silence each way is one event.
            Assert.Equal(new[] { "music_changed {state=False}", "music_changed {state=True}", "screen {screen_name=Badges}" }, events().firebase);
            // Unity Analytics must receive exactly the same sequence of events as Firebase.
            Assert.Equal(events().firebase, events().unity);

            Assert.Null(session.Click("BadgesCloseButton"));
            Assert.Null(session.Click("FacebookLoginButton"));
            session.Wait(2f);
            Logged(events(), "facebook_login {}");
            Logged(events(), "facebook_login_success {}");

            // With TestPaid set, clicking Buy completes the purchase and is reported as
            // purchase_no_ads.
            UnityEngine.Purchasing.UnityPurchasing.TestPaid = true;
            Assert.Null(session.Click("NoAdsButton"));
            Logged(events(), "no_ads_click {high_score=");
            Assert.Null(session.Click("BuyButton"));
            Logged(events(), "purchase_no_ads {high_score=");
        }

        [Fact]
        public void Tutorial_start_steps_and_a_badge_level_up_are_reported()
        {
            var events = Watch();
            // The agreement is accepted before the scene starts, so the basic tutorial starts and
            // reports tutorial_start.
            var session = Play.Start("Game", () => ObscuredPrefs.SetInt("UserAgreementAccepted", 1));
            Logged(events(), "tutorial_start {tutorial_id=BasicTutorial}");
            var gameData = Play.Resolve<GameData>();
            Play.Resolve<TutorialData>().TutorialStep(TutorialType.BasicTutorial, "create");
            Logged(events(), "tutorial_step {tutorial_id=BasicTutorial, tutorial_step=1, step_name=create}");
            // Sets the stars one short of the badge 1 threshold, so the star added at 638 reaches
            // it and reports level_up with index 1.
            gameData.TotalStarCount.Value = GameRules.GetTotalStarsRequiredForBadge(1) - 1;
            gameData.AddStar(Play.Level.Grid[0, 0]);
            Logged(events(), "level_up {new_level_index=1}");
        }

        // The logger drops messages below its level and prints the rest with their tag.
        [Fact]
        public void The_logger_drops_messages_below_its_level_and_prints_the_rest_with_their_tag()
        {
            // Console output goes to a StringWriter and is restored in the finally block, so the
            // output of other tests is unaffected.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                var session = Play.StartAtMainMenu();
                Assert.Contains("[UserDataManager] -> UserDataManager started.", output.ToString());
                Assert.Contains("Warning: [DataController.cs] -> Device Unique Id > ", output.ToString());

                output.GetStringBuilder().Clear();
                // At Warning level the SocialController message is dropped while the
                // MainMenuController line is printed. Tagged messages print as "Level: [Tag] ->
                // text" and untagged ones without brackets. A message logged at level None is
                // never printed.
                CreaLogManager.Instance.SetLogLevel(CreaLogManager.LogLevels.Warning);
                Assert.Null(session.Click("FacebookLoginButton"));
                session.Wait(2f);
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error, "error", "Tag");
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.None, "none", "Tag");
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning, "untagged");
                var lines = output.ToString();
                Assert.DoesNotContain("[SocialController] -> LoginWithFacebook", lines);
                Assert.Contains("[MainMenuController] Facebook Login Success", lines);
                Assert.Contains("Error: [Tag] -> error", lines);
                Assert.DoesNotContain("none", lines);
                Assert.Contains("Warning: untagged", lines);

                output.GetStringBuilder().Clear();
                // At level None even an Exception message is dropped, leaving the output empty.
                CreaLogManager.Instance.SetLogLevel(CreaLogManager.LogLevels.None);
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Exception, "exception", "Tag");
                Assert.Equal("", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
