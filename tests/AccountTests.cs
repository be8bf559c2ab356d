/*
 * Runs the game in Play sessions against a local game server and checks account behaviour: login
 * and merge at startup, offline play, profile sync, leaderboards, renaming, Facebook linking and
 * account deletion. Post calls the server directly, with no game code in between, so Seed can
 * register other players and Board can read leaderboards. ServerLog hooks the server's log so
 * Count can tally this run's answered requests. Lose plays the current round into a loss and
 * closes the continue offer. Each test starts a session, waits on RunUntil conditions with time
 * limits and then checks screen, server and device state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Dto;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Utility;
using Assets.Scripts.Social;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The game server and Facebook: account at start, sync, leaderboards, change name, login and friends, delete.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Shared by every Post call; callers block on its results with .Result instead of awaiting
        /// them.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Returns the parsed JSON body so callers can index it by "id", "token", "userId" or
        /// "ranking".
        /// </summary>
        private static LitJson.JsonData Post(string path, Dictionary<string, string> form, string token = null)
        {
            // The address is built from Play.Server.Port on each call, so it always targets the
            // server the current session runs against.
            var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, $"http://127.0.0.1:{Play.Server.Port}{path}") { Content = new FormUrlEncodedContent(form) };
            // The token header is only added when one is given; registerUser, loginUser and
            // checkUserExist are posted without it.
            if (token != null) request.Headers.Add("x-access-token", token);
            // Blocks on the response and its body and hands the text to LitJson; a body that isn't
            // JSON throws here and fails the test.
            return LitJson.JsonMapper.ToObject(Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Another player (or this device from an earlier install) known to the server with a score and stars.</summary>
        private static string Seed(string device, string name, int highScore, int stars)
        {
            // Registration returns the new id, and login with the same device returns the token
            // that the sync call needs.
            var id = (string)Post("/user/registerUser", new Dictionary<string, string> { { "deviceUniqueId", device }, { "userName", name } })["id"];
            var token = (string)Post("/user/loginUser", new Dictionary<string, string> { { "userId", id }, { "deviceUniqueId", device } })["token"];
            // Writes highScore and starCount into the profile so the player ranks on the
            // leaderboards. For example, Seed(device, "Ann"+tag, 900000, 5) puts that player above
            // one with 500000.
            Post("/user/syncUserData", new Dictionary<string, string>
            {
                { "userData", "{\"userId\":\"" + id + "\",\"userName\":\"" + name + "\",\"userProgress\":{\"highScore\":" + highScore + ",\"starCount\":" + stars + "}}" },
            }, token);
            // Returns the id the server assigned; the Facebook test links that id to a Facebook
            // account.
            return id;
        }

        /// <summary>
        /// Posts an empty form with the token the game stored, then turns the "ranking" array back
        /// into JSON text so LitJson can map it to List&lt;Ranking&gt;.
        /// </summary>
        private static List<Ranking> Board(string path) =>
            LitJson.JsonMapper.ToObject<List<Ranking>>(Post(path, new Dictionary<string, string>(), PliqUtils.GetServerToken())["ranking"].ToJson());

        /// <summary>
        /// Resolved again on each access rather than kept in a field.
        /// </summary>
        private static UserDataManager Users => Play.Resolve<UserDataManager>();

        /// <summary>
        /// Replaces the server's log handler, so only the list from the latest ServerLog call
        /// receives lines. The lock is needed because the handler appends while tests read the
        /// list, and Count and the tests take the same lock.
        /// </summary>
        private static List<string> ServerLog()
        {
            var log = new List<string>();
            Play.Server.Log = line => { lock (log) log.Add(line); };
            return log;
        }

        /// <summary>This run's answered requests to path (by its device or its current token: a request of an earlier run may still arrive).</summary>
        private static int Count(List<string> log, string path)
        {
            // The token is read at call time, so lines sent with an older token of this device
            // only match through the device id.
            var token = PliqUtils.GetServerToken();
            // && binds tighter than ||, so a token shorter than 8 characters matches nothing and
            // only the device id counts. For example, token "abcdefgh12" matches lines that
            // contain "token=abcdefgh".
            bool Ours(string l) => l.Contains(SystemInfo.deviceUniqueIdentifier) || token.Length >= 8 && l.Contains("token=" + token.Substring(0, 8));
            // Only answered requests are counted, meaning lines that begin with the path followed
            // by " -> 200"; failed calls leave the count unchanged.
            lock (log) return log.Count(l => l.StartsWith(path + " -> 200") && Ours(l));
        }

        private static Session StartKnownDevice(int highScore, int stars, Action setup = null)
        {
            // The setup runs before the game starts, so the server already knows this device when
            // the game first asks.
            var session = Play.StartAtMainMenu(() =>
            {
                // Registers this device's own id under the name "Me", which is the reason the
                // device counts as known.
                Seed(SystemInfo.deviceUniqueIdentifier, "Me", highScore, stars);
                setup?.Invoke();
            });
            // The game must log in and hold a user id within 5 seconds, or the test fails at this
            // point.
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn() && Users.UserData.userId != null, 5f));
            return session;
        }

        /// <summary>Loses the round being played and closes the continue offer, so the game-over overlay shows.</summary>
        private static void Lose(Session session)
        {
            // Takes the lowest block of the falling piece and interacts with each cell in its
            // column below it. For example, a lowest block at (4,6) means cells (4,0) to (4,5).
            var lowest = Play.Level.Faller.Blocks.OrderBy(b => b.Coordinate.y).First().Coordinate;
            for (var y = 0; y < lowest.y; y++) Play.Level.Interact(new Vector2Int(lowest.x, y));
            // Click is asserted null here and in every test; a non-null result would fail the
            // test.
            Assert.True(session.RunUntil(() => Session.FindButton("WatchAdCloseButton") != null, 10f));
            Assert.Null(session.Click("WatchAdCloseButton"));
            Assert.True(session.RunUntil(() => Session.FindButton("ReplayButton") != null, 5f));
        }

        [Fact]
        public void A_known_device_logs_in_keeps_the_larger_score_and_stars_and_stores_the_token()
        {
            // The server holds 500 points and 30 stars, and the device holds 200 points and 100
            // stars before startup.
            StartKnownDevice(500, 30, () =>
            {
                ObscuredPrefs.SetLong("TotalStars", 100);
                ObscuredPrefs.SetLong("HighScoreMedium", 200);
            });

            var gameData = Play.Resolve<GameData>();
            // Each value ends up as the larger of the two sources: the score 500 comes from the
            // server, and the star count 100 comes from the device.
            Assert.Equal(500, gameData.ClassicHighScores[Difficulty.Medium]);
            Assert.Equal(100, gameData.TotalStarCount.Value);
            Assert.Equal("Me", Users.UserData.userName);
            // Renames to the same name only to learn whose token the game stored: the userId in
            // the answer must be this account's.
            var tokenOwner = Post("/user/updateUserName", new Dictionary<string, string> { { "newUserName", "Me" } }, PliqUtils.GetServerToken());
            Assert.Equal(Users.UserData.userId, (string)tokenOwner["userId"]);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void Offline_a_registered_player_plays_from_the_device_copy()
        {
            var log = ServerLog();
            // Reachability is turned off and a profile is already on the device before startup, so
            // the game has to work from that copy.
            var session = Play.StartGame(() =>
            {
                Application.SetInternetReachability(NetworkReachability.NotReachable);
                ObscuredPrefs.SetString("USER_DATA", "{\"userId\":\"77\",\"userName\":\"Offliner\",\"userProgress\":{\"highScore\":300,\"starCount\":12}}");
            });

            Assert.Equal("Offliner", Users.UserData.userName);
            Assert.Equal(300, Play.Resolve<GameData>().ClassicHighScores[Difficulty.Medium]);
            // The device copy alone doesn't make the player logged in.
            Assert.False(Users.IsUserLoggedIn());
            Assert.Null(session.Tap(0, 0));
            Assert.True(Play.Level.Grid[0, 0].Enabled);
            // No /user/ request may reach the server during the whole offline start.
            lock (log) Assert.DoesNotContain(log, l => l.StartsWith("/user/"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void Game_over_restart_and_the_way_home_each_sync_the_profile_with_the_token()
        {
            var log = ServerLog();
            var session = Play.StartGame();
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn(), 5f));
            // Setting the score directly before the loss means the sync at game over carries 1234.
            Play.Resolve<GameData>().ClassicScore.Value = 1234;

            Lose(session);
            // Game over causes the first sync, and the replay at 192 causes the second.
            Assert.True(session.RunUntil(() => Count(log, "/user/syncUserData") == 1, 5f));
            Assert.Equal(1234, Board("/ranking/getGeneralLeaderboard").Single(r => r.userId == Users.UserData.userId).generalScore);

            Assert.Null(session.Click("ReplayButton"));
            Assert.True(session.RunUntil(() => Count(log, "/user/syncUserData") == 2, 5f));

            // Without a connection the way home's sync fails unsent, and the game hears of it.
            bool? synced = null;
            // Subscribes to the static event so the test learns the outcome of the sync on the way
            // home; synced stays null until a sync completes.
            UserDataManager.SyncUserDataCompleted += ok => synced = ok;
            Assert.Null(Program.Execute(session, "network off"));
            Assert.Null(session.Click("PauseButton"));
            Assert.Null(session.Click("MainMenuButton"));
            Assert.True(session.RunUntil(() => session.ActiveScene == "MainMenu" && synced != null, 10f));
            Assert.False(synced);
            // The count stays at 2 because the failed sync never reached the server.
            Assert.Equal(2, Count(log, "/user/syncUserData"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_later_run_logs_in_to_the_account_the_server_kept_with_its_chosen_name()
        {
            // The URL variable is saved here and restored in the finally block, because
            // StartServer points it at a server this test owns.
            var url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            GameServer.Server server = null;
            // The server as the player starts it: its users kept beside the preferences.
            void StartServer()
            {
                // The users file sits beside the preferences file, so the second server started at
                // 228 loads the account the first one kept. The port actually used is read back
                // from server.Port.
                server = new GameServer.Server(PlayerPrefs.FilePath + ".server.json").Start(0);
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + server.Port);
            }
            try
            {
                var session = Play.StartAtMainMenu(StartServer);
                Assert.Null(session.Click("FacebookLoginButton"));
                Assert.True(session.RunUntil(() => Shown<ChangeUserNameView>(), 5f));
                Assert.Null(Program.Execute(session, "type UserNameInput Alice"));
                Assert.Null(session.Click("ChangeNameOkButton"));
                // The wait lets the rename reach the server before it is shut down.
                session.Wait(1f);
                server.Dispose();

                var log = new List<string>();
                StartServer();
                // The log is attached to the new server before the relaunch, so a new registration
                // would show up in it.
                server.Log = line => { lock (log) log.Add(line); };
                Play.Relaunch();
                Assert.Contains("text UserName: Alice", ScreenView.Render());
                // With no registerUser call, the relaunched game must have logged in to the kept
                // account, and the screen shows the name chosen before.
                lock (log) Assert.DoesNotContain(log, l => l.StartsWith("/user/registerUser"));
            }
            finally
            {
                server?.Dispose();
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
            }
        }

        [Fact]
        public void The_game_over_leaderboard_shows_the_players_from_the_server_sorted_with_ranks()
        {
            // A 4-character random tag makes the names unique on a server shared between runs;
            // only rows that end in the tag are compared.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 4);
            Seed(Guid.NewGuid().ToString("N"), "Ann" + tag, 900000, 5);
            Seed(Guid.NewGuid().ToString("N"), "Bob" + tag, 400000, 5);
            // Scores of 900000, 500000 and 400000 fix the expected order as Ann, Me, Bob.
            var session = Play.StartGame(() => Seed(SystemInfo.deviceUniqueIdentifier, "Me" + tag, 500000, 5));
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn(), 5f));

            Lose(session);
            // Waits for at least three rows, since other players on the server may add more.
            Assert.True(session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<InGameLeaderboardElementView>().Length >= 3, 5f));
            var rows = UnityEngine.Object.FindObjectsOfType<InGameLeaderboardElementView>()
                .Select(r => (Name: Text(r, "_nameText"), Rank: int.Parse(Text(r, "_rankText")))).OrderBy(r => r.Rank).ToList();
            // After sorting by rank, the ranks must run 1, 2, 3 and so on with no gaps or repeats.
            Assert.Equal(Enumerable.Range(1, rows.Count), rows.Select(r => r.Rank));
            Assert.Equal(new[] { "Ann" + tag, "Me" + tag, "Bob" + tag }, rows.Select(r => r.Name).Where(n => n.EndsWith(tag)));
        }

        private static string Text(Component c, string field)
        {
            // Reads a private instance field by reflection; if that field doesn't exist, GetField
            // returns null and the test fails with an exception.
            var value = c.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(c);
            // The field may hold a UnityEngine.UI Text or a TextMeshPro text; any other type fails
            // the cast.
            return value is Text t ? t.text : ((TMPro.TMP_Text)value).text;
        }

        [Fact]
        public void A_cached_leaderboard_comes_back_resorted_with_the_players_new_score_until_it_expires()
        {
            // Another player with 900000 points ranks above this device's 800000 until the
            // player's score is raised at 274.
            Seed(Guid.NewGuid().ToString("N"), "Top", 900000, 5);
            var log = ServerLog();
            var session = StartKnownDevice(800000, 5);
            var rankings = Play.Resolve<RankingManager>();
            // The leaderboard is fetched once at startup; the extra half second lets any second
            // request show up in the log.
            Assert.True(session.RunUntil(() => Count(log, "/ranking/getGeneralLeaderboard") == 1, 5f));
            session.Wait(0.5f);

            // Raises the score only on the device. The cached list must put the player first,
            // renumber the ranks and keep the list sorted by score.
            Users.UserData.userProgress.highScore = 2000000;
            List<Ranking> list = null;
            // The callback runs before GetGlobalRanking returns, since list is read at once
            // without waiting; this is the cached path.
            rankings.GetGlobalRanking((type, loaded, l) => list = l);
            Assert.Equal(Users.UserData.userId, list[0].userId);
            Assert.Equal(Enumerable.Range(1, list.Count), list.Select(r => r.rank));
            Assert.Equal(list.OrderByDescending(r => r.generalScore).Select(r => r.userId), list.Select(r => r.userId));
            session.Wait(0.5f);
            // The count is still one, so the resorted list came from the cache and not from the
            // server.
            Assert.Equal(1, Count(log, "/ranking/getGeneralLeaderboard"));

            // Stores a last-shown time six minutes in the past, in invariant culture; the request
            // that follows reaching the server (count 2) shows that the game reads this key as
            // written.
            PlayerPrefs.SetString("GlobalRanking_LastShowTime_{0}", DateTime.Now.AddMinutes(-6).ToString(CultureInfo.InvariantCulture));
            // The time of this request is kept on a Korean device; the device then turns English.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // The fetch under ko-KR is a new request and stores its time in that culture.
                CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
                list = null;
                rankings.GetGlobalRanking((type, loaded, l) => list = l);
                Assert.True(session.RunUntil(() => list != null, 5f));
                session.Wait(0.5f);
                Assert.Equal(2, Count(log, "/ranking/getGeneralLeaderboard"));

                // Under en-US the stored time must still be read as recent: the list comes back at
                // once and no third request is made.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                list = null;
                rankings.GetGlobalRanking((type, loaded, l) => list = l);
                Assert.NotNull(list);
                Assert.Equal(2, Count(log, "/ranking/getGeneralLeaderboard"));
            }
            finally
            {
                // The culture is restored even if an assertion fails, so tests that run later see
                // the usual culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// This is the Facebook id that a login in this environment produces; the game-over and
        /// rename tests wait for UserData to hold it.
        /// </summary>
        private const string FacebookId = "100000000000001";

        /// <summary>
        /// Only views that are active in the hierarchy count; inactive instances found by
        /// FindObjectsOfType don't.
        /// </summary>
        private static bool Shown<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Any(v => v.gameObject.activeInHierarchy);

        [Fact]
        public void Facebook_login_from_the_menu_links_the_account_logs_in_with_the_servers_id_and_loads_the_friends()
        {
            // A fresh device id lets this account exist and be linked to FacebookId before the
            // game starts.
            var device = Guid.NewGuid().ToString("N");
            var seeded = Seed(device, "Linked", 700, 3);
            var token = (string)Post("/user/loginUser", new Dictionary<string, string> { { "userId", seeded }, { "deviceUniqueId", device } })["token"];
            // The server's answer to the link gives the userId that the game has to switch to
            // after its own login.
            var linked = (string)Post("/user/facebookOverride", new Dictionary<string, string> { { "userId", seeded }, { "facebookUserId", FacebookId } }, token)["userId"];
            var log = ServerLog();
            var session = Play.StartAtMainMenu();
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn(), 5f));

            Assert.Null(session.Click("FacebookLoginButton"));
            // Two logins are expected: one at startup and one after the Facebook link.
            Assert.True(session.RunUntil(() => Users.UserData.userId == linked && Count(log, "/user/loginUser") == 2, 5f));
            lock (log) Assert.Contains(log, l => l.StartsWith("/user/facebookOverride -> 200") && l.Contains("facebookUserId=" + FacebookId));
            Assert.Equal(FacebookId, Users.UserData.facebookUserId);
            Assert.Equal(3, Play.Resolve<SocialController>().FacebookFriendsWhoPlayGameList.Count);
            // Polls until the avatar of a friend's id differs from the default icon, which shows
            // that the download finished.
            Assert.True(session.RunUntil(() => Play.Resolve<FacebookFriendsAvatarController>().GetUserAvatar("100000000000002") != FacebookFriendsAvatarController.DefaultAvatarIcon, 2f));
            Assert.True(GameObject.Find("Canvas").transform.Find("UI/UpperView/Profile/ProfileBannerHolder/ProfileBanner/Mask/AvatarHolder/AvatarMask/Avatar").gameObject.activeSelf);
            Assert.Null(Session.FindButton("FacebookLoginButton"));
            Assert.True(Shown<ChangeUserNameView>());
            Assert.Empty(EngineLoop.Exceptions);

            // A later run keeps the login, as the SDK does on a device, and takes the friends up again.
            var later = Play.Relaunch();
            Assert.True(later.RunUntil(() => Play.Resolve<SocialController>().FacebookFriendsWhoPlayGameList.Count == 3, 5f));
            Assert.DoesNotContain(FB.Calls, c => c.StartsWith("LogIn"));
            Assert.Null(Session.FindButton("FacebookLoginButton"));

            // With the kept login gone and the start's login cancelled, a login from the menu finds the Facebook id
            // kept on the device and links it on the server once more, besides the link of every login.
            var links = Count(log, "/user/facebookOverride");
            System.IO.File.Delete(PlayerPrefs.FilePath + ".facebook.json");
            var third = Play.Relaunch(beforeCommon: () => FB.TestLoginOutcome = TestLoginOutcome.Cancel);
            Assert.Null(Program.Execute(third, "facebook succeed"));
            Assert.Null(third.Click("FacebookLoginButton"));
            Assert.True(third.RunUntil(() => Count(log, "/user/facebookOverride") == links + 2, 5f));
        }

        [Fact]
        public void A_friends_leaderboard_with_no_friends_on_the_server_is_not_kept_and_the_next_start_works()
        {
            var log = ServerLog();
            var session = Play.StartAtMainMenu();
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn(), 5f));
            Assert.Null(session.Click("FacebookLoginButton"));
            // Waits for the answer from the chapter leaderboard, then one more second so that its
            // handling finishes before the key is checked.
            Assert.True(session.RunUntil(() => { lock (log) return log.Any(l => l.StartsWith("/ranking/getChapterLeaderboard -> 200")); }, 5f));
            session.Wait(1f);
            Assert.False(PlayerPrefs.HasKey("FacebookRanking"));
            Assert.Empty(EngineLoop.Exceptions);

            // The relaunch must run with no exceptions even though no friends ranking was kept.
            Play.Relaunch();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void Facebook_login_from_game_over_hides_its_button_and_offers_the_name()
        {
            // This device is unknown to the server, unlike in the tests that use StartKnownDevice.
            var session = Play.StartGame();
            Lose(session);

            Assert.Null(session.Click("FacebookButton"));
            Assert.True(session.RunUntil(() => Users.UserData.facebookUserId == FacebookId, 5f));
            Assert.Null(Session.FindButton("FacebookButton"));
            Assert.True(Shown<ChangeUserNameView>());
        }

        [Fact]
        public void A_failed_login_shows_its_popup_and_a_cancelled_one_leaves_no_handler_for_the_next()
        {
            var log = ServerLog();
            var session = Play.StartAtMainMenu();
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn(), 5f));

            // A failed login must show the popup, and closing it must hide the popup again.
            Assert.Null(Program.Execute(session, "facebook fail"));
            Assert.Null(session.Click("FacebookLoginButton"));
            Assert.True(session.RunUntil(Shown<LoginFailedPopupView>, 2f));
            Assert.Null(session.Click("LoginFailedCloseButton"));
            Assert.True(session.RunUntil(() => !Shown<LoginFailedPopupView>(), 2f));

            Assert.Null(Program.Execute(session, "facebook cancel"));
            Assert.Null(session.Click("FacebookLoginButton"));
            // After a cancelled login, waiting a second shows no popup.
            session.Wait(1f);
            Assert.False(Shown<LoginFailedPopupView>());

            Assert.Null(Program.Execute(session, "facebook succeed"));
            Assert.Null(session.Click("FacebookLoginButton"));
            Assert.True(session.RunUntil(() => Count(log, "/user/loginUser") >= 2, 5f));
            session.Wait(1f);
            // The wait at 398 checks that the counts stay at exactly one link and two logins, the
            // first login being the one at startup; earlier attempts add no extra link or login.
            Assert.Equal(1, Count(log, "/user/facebookOverride"));
            Assert.Equal(2, Count(log, "/user/loginUser"));
        }

        [Fact]
        public void An_offline_login_from_the_menu_ends_its_failed_server_link_with_the_user_data_not_loaded()
        {
            var session = Play.StartAtMainMenu();
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn(), 5f));
            bool? loaded = null;
            // loaded stays null until the event fires; the test expects false once the link fails
            // without a network.
            Users.UserDataLoaded += ok => loaded = ok;
            Assert.Null(Program.Execute(session, "network off"));
            Assert.Null(session.Click("FacebookLoginButton"));
            Assert.True(session.RunUntil(() => loaded == false, 5f));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_logged_in_player_renames_with_3_to_11_characters_and_other_lengths_are_refused()
        {
            var log = ServerLog();
            var session = StartKnownDevice(600, 3);
            Assert.Null(session.Click("FacebookLoginButton"));
            // The Facebook login opens the name view; Back closes it without renaming, so before
            // holds the current name.
            Assert.True(session.RunUntil(() => Users.UserData.facebookUserId == FacebookId && Shown<ChangeUserNameView>(), 5f));
            session.Wait(1f);
            Assert.Null(session.Click("ChangeNameBackButton"));
            session.Wait(1f);
            var before = Users.UserData.userName;

            Assert.Null(session.Click("ChangeUserNameButton"));
            Assert.True(session.RunUntil(Shown<ChangeUserNameView>, 2f));
            var field = UnityEngine.Object.FindObjectsOfType<InputField>().Single(f => f.gameObject.name == "UserNameInput");
            // An empty name, two characters and twelve characters are each refused: the field is
            // reset to the old name and the name stays the same.
            foreach (var refused in new[] { "", "ab", "Twelve chars" })
            {
                Assert.Null(Program.Execute(session, "type UserNameInput " + refused));
                Assert.Null(session.Click("ChangeNameOkButton"));
                Assert.Equal(before, field.text);
                Assert.Equal(before, Users.UserData.userName);
            }

            // Five characters fall within the 3 to 11 allowed, so exactly one updateUserName
            // reaches the server.
            Assert.Null(session.Type("UserNameInput", "Tessa"));
            Assert.Null(session.Click("ChangeNameOkButton"));
            Assert.True(session.RunUntil(() => Count(log, "/user/updateUserName") == 1, 5f));
            Assert.Equal(1, Count(log, "/user/updateUserName"));
            Assert.Equal("Tessa", Board("/ranking/getGeneralLeaderboard").Single(r => r.userId == Users.UserData.userId).userName);
            List<Ranking> kept = null;
            Play.Resolve<RankingManager>().GetGlobalRanking((type, loaded, l) => kept = l);
            // The cached leaderboard already shows the new name, and its callback runs before
            // GetGlobalRanking returns.
            Assert.Equal("Tessa", kept.Single(r => r.userId == Users.UserData.userId).userName);
            session.Wait(1f);
            Assert.Contains("text UserName: Tessa", ScreenView.Render());
            Assert.False(Shown<ChangeUserNameView>());
        }

        [Fact]
        public void Deleting_the_account_reaches_the_server_and_wipes_the_device()
        {
            var log = ServerLog();
            var session = Play.StartAtMainMenu();
            Assert.True(session.RunUntil(() => Users.IsUserLoggedIn(), 5f));
            var id = Users.UserData.userId;
            // The debug helper is created and injected by hand before the delete option is called.
            Zenject.ProjectContext.Instance.Container.Inject(new GameObject("DebugHelper").AddComponent<DebugHelperController>());

            SRDebugger.SROptions.Current.DeleteUser();
            Assert.True(session.RunUntil(() => !ObscuredPrefs.HasKey("USER_DATA"), 5f));
            // The server log entry must name this account's id exactly.
            lock (log) Assert.Contains("/user/deleteByUserId -> 200 userId=" + id, log);
            Assert.False(Users.IsUserLoggedIn());
            // Afterwards the server no longer knows this device: checkUserExist answers without an
            // id.
            Assert.False(Post("/user/checkUserExist", new Dictionary<string, string> { { "deviceUniqueId", SystemInfo.deviceUniqueIdentifier } }).ContainsKey("id"));
        }
    }
}
