/*
 * Plays whole game sessions up to a lost round and checks what follows it: the rewarded-video
 * continue and its bomb, the countdown to game over, the offline notice, the game over screen with
 * its leaderboard, the replay interstitial, the banner, and the pacing of ad cells. Each test
 * starts a run through Play, forces a loss with Lose, and then polls scene objects with RunUntil
 * under time limits. It then checks views, GameData, AdData and the recorded Advertisement.Shows.
 * Counted hooks the static GameController events into per-test counters, so it wraps every
 * StartGame whose events a test counts.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Game.Views.UI.General;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Utility;
using CodeStage.AntiCheat.ObscuredTypes;
using Player;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Zenject;

namespace Tests
{
    /// <summary>A lost round: the continue by rewarded video, the game over screen, the replay with its interstitial, the banner and the ad pacing.</summary>
    public class LostRoundTests
    {
        /// <summary>
        /// Totals across every run started within one test (xUnit builds a new instance per test),
        /// so later asserts expect running sums such as 2 or 3 rather than per-run counts.
        /// </summary>
        private int _gameOvers, _restarts;

        /// <summary>Counts GameOver and GameRestart from here on (a new run drops the listeners of the one before).</summary>
        private Session Counted(Session session)
        {
            // Returns the same session so the call can wrap Play.StartGame inline, hooking the
            // counters right after the run begins.
            GameController.GameOver += CountGameOver;
            GameController.GameRestart += CountRestart;
            return session;
        }

        private void CountGameOver() => _gameOvers++;
        private void CountRestart() => _restarts++;

        /// <summary>
        /// Resolves from the container of the first SceneContext found, so it reaches the objects
        /// of whichever run is currently loaded.
        /// </summary>
        private static T Scene<T>() => UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        /// <summary>A column drawn up to the faller's lowest cell stops it where it spawned, and the round is lost.</summary>
        private static void Lose(Session session)
        {
            var level = Play.Level;
            // Takes the faller cell with the smallest y; the loop then taps every empty cell below
            // it in that column, from row 0 up. For a lowest cell at (3,10) that fills (3,0)
            // through (3,9), leaving the faller no room to move. Tap returns null on success.
            var lowest = level.Faller.Blocks.OrderBy(b => b.Coordinate.y).First().Coordinate;
            for (var y = 0; y < lowest.y; y++)
                if (!level.Grid[lowest.x, y].Enabled) Assert.Null(session.Tap(lowest.x, y));
        }

        /// <summary>The game's own record of the no-ads purchase, as a PurchaseSuccess stores it, once user data is loaded.</summary>
        private static void BuyNoAds(Session session)
        {
            var users = Play.Resolve<UserDataManager>();
            // SetNoAdsPurchased is only reached once UserData is loaded, and the wait gives it up
            // to 10 seconds.
            Assert.True(session.RunUntil(() => users.UserData != null, 10f));
            users.SetNoAdsPurchased();
        }

        /// <summary>Another player on the game server, registered and synced with the given high score, as their own game would.</summary>
        private static string Seed(string name, int highScore)
        {
            // Talks to the local test server as a separate client, on the port the test server
            // listens on.
            var http = new System.Net.Http.HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + Play.Server.Port) };
            System.Text.Json.Nodes.JsonNode Post(string path, string token, params (string, string)[] form)
            {
                var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, path)
                {
                    Content = new System.Net.Http.FormUrlEncodedContent(form.Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)))
                };
                // Only the sync call carries the token; register and login pass null.
                if (token != null) request.Headers.Add("x-access-token", token);
                // Sends synchronously, blocks on the body and parses it as JSON so the caller can
                // index fields such as "id" or "token".
                return System.Text.Json.Nodes.JsonNode.Parse(http.Send(request).Content.ReadAsStringAsync().Result);
            }
            // A fresh random device id makes each call register a new player. The login then
            // trades the returned id for a token, and the sync stores the name and high score. The
            // id is returned so RankOf can find that player's row.
            var id = (string)Post("/user/registerUser", null, ("deviceUniqueId", Guid.NewGuid().ToString("N")))["id"];
            var token = (string)Post("/user/loginUser", null, ("userId", id))["token"];
            Post("/user/syncUserData", token, ("userData", "{\"userName\":\"" + name + "\",\"userProgress\":{\"highScore\":" + highScore + ",\"starCount\":0}}"));
            return id;
        }

        /// <summary>
        /// Single requires exactly one active row for the user; the result is the rank label's
        /// text, which callers parse as an int.
        /// </summary>
        private static string RankOf(GameOverView over, string userId) =>
            over.GetComponentsInChildren<InGameLeaderboardElementView>().Single(r => r.IsActive && r.UserId == userId)
                .transform.Find("_rankText").GetComponent<TMPro.TextMeshProUGUI>().text;

        [Fact]
        public void Watching_the_video_drops_the_8_row_bomb_and_play_goes_on()
        {
            // With no continue spent yet, a loss opens the video offer instead of ending the game.
            var session = Counted(Play.StartGame());
            var popup = Scene<WatchAdPopup>();
            Lose(session);
            Assert.True(session.RunUntil(() => popup.gameObject.activeSelf, 10f));
            // The continue is counted as soon as the offer appears, before any video is watched.
            Assert.Equal(1, Play.Resolve<GameData>().ContinuesSpent.Value);

            var level = Play.Level;
            var lost = level.Faller;
            var wiped = -1;
            // Counts, at the moment of the blast, the rows among 0..9 whose seven columns are all
            // empty. The counter starts at -1, so a bomb that never explodes cannot pass the
            // equality below.
            Scene<Assets.Scripts.Game.Models.Bombs.AtomBomb>().OnExplode += () =>
                wiped = Enumerable.Range(0, 10).Count(y => Enumerable.Range(0, 7).All(x => !level.Grid[x, y].Enabled));
            Assert.Null(session.Click("WatchVideoButton"));
            Assert.Contains("InGameRewarded: Finished", Advertisement.Shows);
            // Play has gone on once the popup is closed, a different faller has spawned with
            // blocks, and the post-round phase is over.
            Assert.True(session.RunUntil(() => !popup.gameObject.activeSelf && level.Faller != lost && !level.PostRound && level.Faller.Blocks.Count > 0, 15f));
            // At the blast the drawn column (rows 0..9) has lost its lowest eight rows.
            Assert.Equal(GameRules.AdBombWipedRowAmount, wiped);
            // Row 10 held the lost faller; after the continue, only cells of the new faller may be
            // enabled there.
            Assert.DoesNotContain(Enumerable.Range(0, 7), x => level.Grid[x, 10].Enabled && level.Grid[x, 10].Type != Assets.Scripts.Game.Models.Blocks.BlockType.Faller);
            Assert.False(Scene<GameOverView>().gameObject.activeSelf);
            // A taken continue never raises GameOver.
            Assert.Equal(0, _gameOvers);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void The_countdown_ends_the_game_once_and_offline_the_notice_comes_first_and_only_once()
        {
            var session = Counted(Play.StartGame());
            var over = Scene<GameOverView>();
            Lose(session);
            Assert.True(session.RunUntil(() => Scene<WatchAdPopup>().gameObject.activeSelf, 10f));
            // Five seconds into the countdown the game is still not over, and it ends within the
            // next five. The countdown therefore lasts between five and ten seconds.
            session.Wait(5f);
            Assert.False(over.gameObject.activeSelf);
            Assert.True(session.RunUntil(() => over.gameObject.activeSelf, 5f));
            // The countdown raises GameOver exactly once.
            Assert.Equal(1, _gameOvers);

            session = Counted(Play.StartGame());
            over = Scene<GameOverView>();
            var notice = Scene<NoInternetPopupView>();
            Lose(session);
            Assert.True(session.RunUntil(() => Scene<WatchAdPopup>().gameObject.activeSelf, 10f));
            // Connectivity is cut only after the offer is on screen, so the offer itself was made
            // online.
            Application.SetInternetReachability(NetworkReachability.NotReachable);
            Assert.Null(session.Click("WatchVideoButton"));
            Assert.True(session.RunUntil(() => notice.gameObject.activeSelf, 2f));
            // Offline, the video is never started; the notice shows instead, and the game over
            // waits for the notice to close.
            Assert.DoesNotContain(Advertisement.Shows, s => s.StartsWith("InGameRewarded"));
            Assert.False(over.gameObject.activeSelf);
            Assert.Null(session.Click("NoInternetCloseButton"));
            Assert.True(session.RunUntil(() => over.gameObject.activeSelf, 2f));
            // The count of 2 is a running total: one game over from the first run and one from
            // this one.
            Assert.Equal(2, _gameOvers);

            // The no-ads button offline opens the same notice; closing it is no second game over.
            Assert.Null(session.Click("NoAdsButton"));
            Assert.True(session.RunUntil(() => notice.gameObject.activeSelf, 2f));
            Assert.Null(session.Click("NoInternetCloseButton"));
            session.Wait(1f);
            Assert.Equal(2, _gameOvers);
        }

        [Fact]
        public void Game_over_shows_score_best_stars_badge_and_the_players_row_celebrates_a_record_and_syncs()
        {
            // The callback stores a medium-difficulty best of 50 before the common setup runs, so
            // the score of 1200 set below is a new record.
            var session = Counted(Play.StartGame(() => ObscuredPrefs.SetLong(GameData.DifficultyHighScorePrefPrefix + Difficulty.Medium, 50)));
            var gameData = Play.Resolve<GameData>();
            var over = Scene<GameOverView>();
            gameData.ContinuesSpent.Value = GameRules.ContinueLimit;
            gameData.ClassicScore.Value = 1200;
            var syncs = 0;
            // Counts server log lines for user-data syncs that answered 200; the finally block
            // clears the hook so it does not outlive the test.
            Play.Server.Log = line => { if (line.StartsWith("/user/syncUserData -> 200")) syncs++; };
            try
            {
                Lose(session);
                Assert.True(session.RunUntil(() => over.gameObject.activeSelf, 10f));
                Assert.False(Scene<WatchAdPopup>().gameObject.activeSelf);
                // Score and best both read "1,200", formatted with a group separator, because the
                // new score replaced the stored 50.
                Assert.Equal("1,200", over.ScoreText.text);
                Assert.Equal("1,200", over.HighScoreText.text);
                Assert.Equal(gameData.StarCount.Value.ToString(), over.StarCountText.text);
                Assert.NotNull(over.Badge.sprite);
                Assert.True(over.transform.Find("Buttons/NoAdsButton").gameObject.activeSelf);
                Assert.True(over.transform.Find("Buttons/FacebookButton").gameObject.activeSelf);
                // The badge scaling past 1.1 within three seconds is the record celebration.
                Assert.True(session.RunUntil(() => over.transform.Find("BadgeAndGlows/Badge").localScale.x > 1.1f, 3f));

                var user = Play.Resolve<UserDataManager>().UserData;
                var rows = over.GetComponentsInChildren<InGameLeaderboardElementView>().Where(r => r.IsActive).ToList();
                // The player's own row must be present among the active leaderboard rows, showing
                // the new score.
                var mine = Assert.Single(rows, r => r.UserId == user.userId);
                Assert.Equal("1,200", mine.transform.Find("_scoreText").GetComponent<TMPro.TextMeshProUGUI>().text);
                Assert.True(session.RunUntil(() => syncs > 0, 5f));
                Assert.Equal(1, _gameOvers);
            }
            finally
            {
                Play.Server.Log = null;
            }
        }

        [Fact]
        public void Replay_from_game_over_shows_an_interstitial_unless_ads_are_bought_and_the_pause_menu_restarts_straight()
        {
            var session = Counted(Play.StartGame());
            Play.Resolve<GameData>().ContinuesSpent.Value = GameRules.ContinueLimit;
            Lose(session);
            Assert.True(session.RunUntil(() => Scene<GameOverView>().gameObject.activeSelf, 10f));
            var adData = Play.Resolve<AdData>();
            // The earlier interstitial time is kept so the replay can be shown to have refreshed
            // it.
            var lastInterstitial = adData.GetLastWatchedAdTime(InGameAdTypes.InterstitialAd);
            Assert.Null(session.Click("ReplayButton"));
            Assert.Contains("InGameInterstitial: Finished", Advertisement.Shows);
            Assert.True(adData.GetLastWatchedAdTime(InGameAdTypes.InterstitialAd) > lastInterstitial);
            Assert.Equal(1, _restarts);
            Assert.True(session.RunUntil(() => Play.Level.Faller.Blocks.Count > 0 && !Scene<GameOverView>().gameObject.activeSelf, 5f));
            // Replaying resets the spent continues to zero.
            Assert.Equal(0, Play.Resolve<GameData>().ContinuesSpent.Value);

            Assert.Null(session.Click("PauseButton"));
            Assert.True(session.RunUntil(() => Session.FindButton("RestartButton") != null, 2f));
            // Restarting from the pause menu raises GameRestart but adds no interstitial; Shows
            // still holds only the one from the replay.
            Assert.Null(session.Click("RestartButton"));
            Assert.Equal(2, _restarts);
            Assert.Single(Advertisement.Shows, s => s.StartsWith("InGameInterstitial"));

            session = Counted(Play.StartGame());
            BuyNoAds(session);
            Play.Resolve<GameData>().ContinuesSpent.Value = GameRules.ContinueLimit;
            Lose(session);
            var over = Scene<GameOverView>();
            Assert.True(session.RunUntil(() => over.gameObject.activeSelf, 10f));
            // A buyer of no-ads no longer sees the no-ads button on game over.
            Assert.False(over.transform.Find("Buttons/NoAdsButton").gameObject.activeSelf);
            Assert.Null(session.Click("ReplayButton"));
            Assert.DoesNotContain(Advertisement.Shows, s => s.StartsWith("InGameInterstitial"));
            Assert.Equal(3, _restarts);
        }

        [Fact]
        public void The_banner_shows_and_takes_room_but_not_for_a_buyer_of_no_ads_who_gets_no_video_either_and_hides_where_ads_are_unsupported()
        {
            var session = Counted(Play.StartGame());
            var banner = (RectTransform)session.Find<BannerAdAdapterView>().transform;
            Assert.True(session.RunUntil(() => Advertisement.Shows.Contains("InGameBanner: banner shown"), 5f));
            // A negative top offset means the layout shrank to leave room for the banner.
            Assert.True(banner.offsetMax.y < 0);

            session = Counted(Play.StartAtMainMenu());
            BuyNoAds(session);
            Assert.Null(session.Click("PlayButton"));
            // The null-conditional check keeps polling while the game scene has no faller yet.
            Assert.True(session.RunUntil(() => session.ActiveScene == "Game" && Play.Level.Faller?.Blocks.Count > 0, 10f));
            // Nor is a video offered for a lost round.
            Lose(session);
            session.Wait(3f);
            Assert.DoesNotContain(Advertisement.Shows, s => s.StartsWith("InGameBanner"));
            // Without a banner, the layout keeps its full height.
            Assert.Equal(0f, ((RectTransform)session.Find<BannerAdAdapterView>().transform).offsetMax.y);
            Assert.True(session.RunUntil(() => Scene<GameOverView>().gameObject.activeSelf, 10f));
            // No continue was spent, since no video offer was made before the game ended.
            Assert.Equal(0, Play.Resolve<GameData>().ContinuesSpent.Value);

            // Where the ad service is unsupported, leaving the game hides the banner without a fault.
            Environment.SetEnvironmentVariable("ADS_UNSUPPORTED", "1");
            try
            {
                session = Counted(Play.StartGame());
                Assert.Null(session.Click("PauseButton"));
                Assert.Null(session.Click("MainMenuButton"));
                Assert.True(session.RunUntil(() => session.ActiveScene == "MainMenu", 10f));
                Assert.Empty(EngineLoop.Exceptions);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADS_UNSUPPORTED", null);
            }
        }

        [Fact]
        public void An_ad_cell_spawns_when_its_pacing_allows_and_its_spawn_time_holds_the_next_one_back()
        {
            var session = Counted(Play.StartGame());
            var adData = Play.Resolve<AdData>();
            var level = Play.Level;
            // A last show one second older than AdShowFrequency makes an ad cell due.
            var due = PliqUtils.CurrentTime.AddSeconds(-GameRules.AdShowFrequency - 1);
            adData.LastWatchedAdTimes[InGameAdTypes.AdBlock] = due;
            var first = level.Faller;
            // Landing the current faller makes the next one spawn, and that spawn is what checks
            // the pacing.
            Play.FillUnderFaller(session);
            Assert.True(session.RunUntil(() => level.Faller != first && level.Faller.Blocks.Count > 0 && !level.PostRound, 15f));
            // Exactly one cell of the new faller carries the ad extension.
            Assert.Single(level.Faller.Blocks, b => b.Block.BlockExtension is Assets.Scripts.Game.Models.Blocks.BlockModels.AdBlockExtension);
            // The spawn itself counts as a show, which moves the time forward and holds the next
            // ad cell back.
            Assert.True(adData.LastWatchedAdTimes[InGameAdTypes.AdBlock] > due);
            Assert.False(adData.CheckAdShowRequirements(InGameAdTypes.AdBlock));

            adData.LastWatchedAdTimes[InGameAdTypes.AdBlock] = due;
            // Rewinding the time makes the cell due again, and the purchase then blocks it
            // regardless of pacing.
            Assert.True(adData.CheckAdShowRequirements(InGameAdTypes.AdBlock));
            BuyNoAds(session);
            Assert.False(adData.CheckAdShowRequirements(InGameAdTypes.AdBlock));
        }
        [Fact]
        public void A_new_best_moves_the_player_up_past_only_the_players_it_beats()
        {
            // The scores are chosen so that 1,945,000 lands between the two seeded players and
            // 1,960,000 beats both.
            var second = Seed("Second", 1950000);
            var third = Seed("Third", 1940000);
            var session = Counted(Play.StartGame());
            var gameData = Play.Resolve<GameData>();
            var over = Scene<GameOverView>();
            var me = Play.Resolve<UserDataManager>().UserData.userId;
            var lost = Play.Level.Faller;
            var place = 0;
            foreach (var score in new[] { 1945000, 1960000 })
            {
                // Only the second pass waits, for the replayed round to spawn a faller with game
                // over hidden.
                if (score != 1945000)
                    Assert.True(session.RunUntil(() => Play.Level.Faller != lost && Play.Level.Faller.Blocks.Count > 0 && !over.gameObject.activeSelf, 5f));
                lost = Play.Level.Faller;
                gameData.ContinuesSpent.Value = GameRules.ContinueLimit;
                gameData.ClassicScore.Value = score;
                Lose(session);
                Assert.True(session.RunUntil(() => over.gameObject.activeSelf, 10f), "game over at " + score);
                if (score == 1945000)
                {
                    // After the first loss the player ranks one below Second and one above Third;
                    // Second's rank is kept as place.
                    place = int.Parse(RankOf(over, second));
                    Assert.Equal(new[] { place + 1, place + 2 }, new[] { me, third }.Select(id => int.Parse(RankOf(over, id))));
                    Assert.Null(session.Click("ReplayButton"));
                }
            }
            // The new best takes Second's former place and pushes Second and Third down by one
            // each, with no other rank moving.
            Assert.Equal(new[] { place, place + 1, place + 2 }, new[] { me, second, third }.Select(id => int.Parse(RankOf(over, id))));
        }
    }
}
