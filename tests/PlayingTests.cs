/*
 * Drives whole games the way a player would. Each test gets a fresh device whose first piece is
 * already falling from Play.StartGame. It then lets that piece fall, or swaps in a known one with
 * NewFaller, and draws cells through Draw, taps, drags or button clicks. Progress is awaited with
 * session.RunUntil on level events such as OnRowsCleared, or on NextRound. Scores are checked
 * against the GameRules formulas rather than fixed numbers. Scene-bound objects come from the
 * scene's Zenject container through Scene<T>, and project-wide ones through Play.Resolve. Most
 * tests end by requiring EngineLoop.Exceptions to be empty.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Ads;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Bombs;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Models.Liquids;
using Assets.Scripts.Game.Views.Blocks.Particles;
using Assets.Scripts.Game.Views.Levels;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Game.Views.UI.MainMenu;
using CodeStage.AntiCheat.ObscuredTypes;
using Player;
using Spine.Unity;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Playing a game as a person would: touch, drop, rows, special blocks, pause, save and continue, high score.</summary>
    public class PlayingTests
    {
        /// <summary>Replaces the falling piece with a known one (rows bottom first, '#' a block).</summary>
        private static List<Block> NewFaller(params string[] rows)
        {
            // The current piece's blocks lose their star and are disabled first, so the random
            // spawn leaves no drawn cells on the board.
            var level = Play.Level;
            foreach (var b in level.Faller.Blocks)
            {
                b.Block.HasStar = false;
                b.Block.Enabled = false;
            }
            // The piece is 7 wide and as many rows high as strings were passed, and row index 0 is
            // the bottom. For example, NewFaller("#######", "#......") gives a 7x2 set with all of
            // row 0 and cell (0,1).
            var faller = new BlockSetData();
            faller.InitializeAll(new Vector2Int(7, rows.Length));
            for (var y = 0; y < rows.Length; y++)
                for (var x = 0; x < 7; x++)
                    faller.GetBlockInfo(new Vector2Int(x, y)).Exists = rows[y][x] == '#';
            // The basis is a 7x1 set whose blocks are never marked to exist, so the board under
            // the new piece starts empty.
            var basis = new BlockSetData();
            basis.InitializeAll(new Vector2Int(7, 1));
            level.InitLevel(7, new LevelBlocksData { Basis = basis, Faller = faller, FallerSpawnOffset = 10 });
            // Any star put on the new blocks during InitLevel is removed, so stars only come from
            // tests that set HasStar themselves. The returned list keeps Faller.Blocks order,
            // which tests index into.
            foreach (var b in level.Faller.Blocks) b.Block.HasStar = false;
            return level.Faller.Blocks.Select(b => b.Block).ToList();
        }

        private static int Ads => UnityEngine.Advertisements.Advertisement.Shows.Count;

        /// <summary>
        /// Resolves from the loaded scene's SceneContext, where objects such as Liquid, BlockBomb
        /// and BlockAd are bound, instead of the project container.
        /// </summary>
        private static T Scene<T>() => Object.FindObjectOfType<Zenject.SceneContext>().Container.Resolve<T>();

        private static void Draw(params (int x, int y)[] cells)
        {
            // Interact is called directly, without touch input, and each cell must answer Draw. A
            // cell that is already drawn would answer Erase and fail the test.
            foreach (var (x, y) in cells) Assert.Equal(LevelInteractionResult.Draw, Play.Level.Interact(new Vector2Int(x, y)));
        }

        private static string ScoreShown => Scene<ScoreDisplayView>().GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// True once the post-round phase has ended and a new piece is falling.
        /// </summary>
        private static bool NextRound() => !Play.Level.PostRound && Play.Level.Faller.Blocks.Count > 0;

        /// <summary>
        /// Null-checks each step because it is polled right after a scene switch, before the level
        /// and its piece exist.
        /// </summary>
        private static bool InGame() => Play.Level != null && Play.Level.Faller != null && Play.Level.Faller.Blocks.Count > 0;

        [Fact]
        public void Touch_and_drag_draw_and_erase_and_a_refused_cell_sounds_and_shakes()
        {
            var session = Play.StartGame();
            var grid = Play.Level.Grid;
            // Cell (1,0) is drawn first, so the following drag crosses a cell that is already
            // drawn.
            Assert.Null(session.Tap(1, 0));
            // A finger that starts drawing only draws: the cell already drawn is passed over.
            Assert.Null(session.Drag(0, 0, 3, 0));
            Assert.All(Enumerable.Range(0, 4), x => Assert.True(grid[x, 0].Enabled));
            // This drag starts on a drawn cell, so the finger erases, and all four cells come back
            // empty.
            Assert.Null(session.Drag(3, 0, 0, 0));
            Assert.All(Enumerable.Range(0, 4), x => Assert.False(grid[x, 0].Enabled));

            var locked = grid[5, 0];
            // The cell is made an enabled Unstable block, which the tap below must leave drawn.
            locked.Enabled = true;
            locked.Type = BlockType.Unstable;
            var skeleton = locked.GetComponentInChildren<SkeletonAnimation>().transform;
            var output = new List<string>();
            // Every output line of the session is collected, and vibrations show as lines starting
            // with "[vibrate]".
            session.Output = output.Add;
            Assert.Null(session.Tap(5, 0));
            Assert.True(locked.Enabled);
            // The screen dump names the sound played and its volume.
            Assert.Contains("PurpleCell (volume 1)", Program.Execute(session, "screen"));
            Assert.Equal(new[] { "[vibrate] Vibrate" }, output.Where(l => l.StartsWith("[vibrate]")));
            // Right after the refusal the skeleton is offset by a shake, and half a second later
            // it is back at rest.
            Assert.NotEqual(Vector3.zero, skeleton.localPosition);
            session.Wait(0.5f);
            Assert.Equal(Vector3.zero, skeleton.localPosition);

            // With sound and vibration switched off in the pause menu, the next refused cell is silent and still.
            Assert.Null(session.Click("PauseButton"));
            Assert.Null(session.Click("SoundToggle"));
            Assert.Null(session.Click("VibrationToggle"));
            Assert.Null(session.Click("ResumeButton"));
            session.Wait(1f);
            Assert.Null(session.Tap(5, 0));
            Assert.Contains("PurpleCell (volume 0)", Program.Execute(session, "screen"));
            // Still only the vibration from the first refusal.
            Assert.Single(output, l => l.StartsWith("[vibrate]"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_landed_piece_clears_its_row_with_its_points_and_effects_and_the_island_on_it_falls()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            var cleared = new List<RowsClearedInfo>();
            // Each landing that clears rows is recorded, so the points can be recomputed from the
            // same info the score used.
            level.OnRowsCleared += cleared.Add;
            // A piece that clears the whole board shows the all-clear text.
            var text = session.Find<StandardLevelView>();
            NewFaller("#######");
            Assert.True(session.RunUntil(() => text.RowWipeTextAnimator.AnimationState.GetCurrent(0)?.Animation.Name == text.RowWipeTextAnimations[4], 15f));
            // Waits for the next piece so the second test piece starts on the board the all-clear
            // emptied.
            Assert.True(session.RunUntil(NextRound, 10f));
            var before = gameData.ClassicScore.Value;
            // Emptied so that cleared[0] is the clear of the piece below.
            cleared.Clear();

            // Rows 0 and 1 are full and one block sits at (0,2). Both full rows clear, and that
            // lone block is the island that must fall.
            NewFaller("#######", "#######", "#......");
            Assert.True(session.RunUntil(() => cleared.Count > 0, 15f));
            // Two cleared rows wipe from both ends: the lower row's ends mirrored, the upper's as they are.
            string Wipe(int x, int y) => level.Grid[x, y].GetComponentInChildren<SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name;
            Assert.Equal(new[] { "WipeRight", "WipeLeft", "WipeLeft", "WipeRight" }, new[] { Wipe(0, 0), Wipe(6, 0), Wipe(0, 1), Wipe(6, 1) });
            // Points are worked out per cleared row and in the same order as Rows, and their sum
            // is what the score must have gained.
            var rowPoints = GameRules.CalculateRowPoints(cleared[0]);
            var points = rowPoints.Sum();
            // Rows are reported top first.
            Assert.Equal(new[] { 1, 0 }, cleared[0].Rows.Select(r => r.Y));
            Assert.Equal(before + points, gameData.ClassicScore.Value);
            var shown = new HashSet<string>();
            // Each popup fades on its own schedule, so texts visible at any frame within the
            // second are gathered until every "+points" has been seen.
            Assert.True(session.RunUntil(() =>
            {
                shown.UnionWith(Object.FindObjectsOfType<TextMeshPro>().Where(t => t.alpha > 0).Select(t => t.text));
                return rowPoints.All(p => shown.Contains("+" + p));
            }, 1f));
            Assert.True(session.RunUntil(() => Object.FindObjectsOfType<RowSpineParticlePlayer>().Any(), 1f));

            Assert.True(session.RunUntil(NextRound, 10f));
            // The island from (0,2) fell two rows to (0,0), and row 1 is empty.
            Assert.True(level.Grid[0, 0].Enabled);
            Assert.False(level.Grid[0, 1].Enabled);
            // The display formats the score with "n0", so group separators appear as the current
            // culture writes them.
            Assert.Equal((before + points).ToString("n0"), ScoreShown);
            // The popups go back to the pool once faded.
            session.Wait(2f);
            Assert.DoesNotContain(Object.FindObjectsOfType<TextMeshPro>(), t => t.text.StartsWith("+") && t.gameObject.activeInHierarchy);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void Rows_cleared_at_the_spawn_height_show_the_points_of_those_below_the_pointless_top_one()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            NewFaller("#######", "#######");
            // Column 3 is drawn from row 0 to row 9, just under the spawn offset of 10, so the
            // two-row piece stops where it spawned and its rows clear there.
            Draw(Enumerable.Range(0, 10).Select(y => (3, y)).ToArray());
            var cleared = new List<RowsClearedInfo>();
            level.OnRowsCleared += cleared.Add;
            Assert.True(session.RunUntil(() => cleared.Count > 0, 5f));
            var rowPoints = GameRules.CalculateRowPoints(cleared[0]);
            // Rows are listed top first, so entry 0 is the top row, which scores nothing. Entry 1
            // is the row below, whose popup must still appear.
            Assert.Equal(0, rowPoints[0]);
            Assert.True(session.RunUntil(() => Object.FindObjectsOfType<TextMeshPro>().Any(t => t.alpha > 0 && t.text == "+" + rowPoints[1]), 1f));
        }

        [Fact]
        public void The_drop_button_speeds_the_piece_down_once_for_its_bonus()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            // Five intervals of falling give the piece distance to drop, and the bonus is computed
            // from GridSpaceTraveled before the press.
            session.Wait(level.Interval * 5);
            var bonus = GameRules.CalculateInstantDropPoints(level.GridSpaceTraveled);
            Assert.True(bonus > 0);
            Assert.Null(session.Click("DropButton"));
            // The second press adds nothing: the score is one bonus on a fresh game that started
            // at 0, and one drop is counted.
            Assert.Null(session.Click("DropButton"));
            Assert.Equal(bonus, gameData.ClassicScore.Value);
            Assert.Equal(1, gameData.InstantDropCount.Value);
            var landed = false;
            level.OnPostLevelEntered += () => landed = true;
            // The sped-up piece lands within two intervals.
            Assert.True(session.RunUntil(() => landed, level.Interval * 2));
        }

        [Fact]
        public void A_hard_block_scores_when_it_breaks_and_liquid_fills_its_column()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            var blocks = NewFaller("#######");
            // A hard block of 2 hit once before breaks on this clear, for the points of its start durability.
            blocks[0].BlockExtension = new HardBlockExtension(blocks[0], 2) { Durability = { Value = 1 } };
            var liquid = Scene<Liquid>();
            // A block at (3,11) is switched on and joined to the piece, so it falls with the piece
            // and carries the liquid.
            var top = level.Grid[3, 11];
            top.Enabled = true;
            level.Faller.Blocks.Add(new BlockData { Block = top, Coordinate = new Vector2Int(3, 11) });
            top.BlockExtension = new LiquidBlockExtension(top, liquid);
            // Column 3 is drawn up to row 2 with a gap at row 1: the piece lands on row 3, the liquid pours into the gap.
            Draw((0, 0), (1, 0), (2, 0), (3, 0), (4, 0), (5, 0), (3, 2));

            var cleared = new List<RowsClearedInfo>();
            level.OnRowsCleared += cleared.Add;
            // The liquid turns active when the piece lands and inactive once it has poured.
            Assert.True(session.RunUntil(() => liquid.Active, 15f));
            Assert.True(session.RunUntil(() => !liquid.Active, 5f));
            // The gap at (3,1) is now filled.
            Assert.True(level.Grid[3, 1].Enabled);
            Assert.True(session.RunUntil(() => cleared.Count > 0 && NextRound(), 10f));
            // The hard block's points use its start durability of 2, not the 1 it had left.
            Assert.Equal(GameRules.CalculateRowPoints(cleared[0]).Sum() + GameRules.CalculateHardBlockPoints(2), gameData.ClassicScore.Value);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_block_bomb_wipes_the_bottom_rows_when_it_lands()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var bomb = Scene<BlockBomb>();
            var blocks = NewFaller("...#...");
            // The bomb rides on the piece's only block, the one in column 3.
            blocks[0].BlockExtension = new BombBlockExtension(blocks[0], bomb);
            // Rows 0 and 1 get some drawn cells, which the blast has to clear.
            Draw((0, 0), (1, 0), (2, 0), (0, 1), (1, 1));
            Assert.True(session.RunUntil(() => level.PostRound, 15f));
            Assert.True(session.RunUntil(NextRound, 10f));
            Assert.False(bomb.gameObject.activeSelf);
            // None of the bottom BombWipedRowAmount rows keeps any enabled cell.
            Assert.DoesNotContain(Enumerable.Range(0, GameRules.BombWipedRowAmount), y => Enumerable.Range(0, 7).Any(x => level.Grid[x, y].Enabled));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_star_that_levels_up_the_badge_pauses_the_round_for_its_celebration()
        {
            // A stored total of 9 stars means the one star below takes the badge to its next
            // level.
            var session = Play.StartGame(() => ObscuredPrefs.SetLong(GameData.TotalStarCountPref, 9));
            var level = Play.Level;
            var blocks = NewFaller("#######");
            // One star on the full row, so the clear gives exactly one star.
            blocks[2].HasStar = true;
            var popup = Object.FindObjectsOfType<BadgeLevelUpView>(true).Single();
            Assert.True(session.RunUntil(() => popup.gameObject.activeInHierarchy, 20f));
            Assert.Equal(1, Play.Resolve<GameData>().StarCount.Value);
            Assert.True(level.Paused);
            // The celebration stops game time while it shows.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(session.RunUntil(() => !level.Paused, 15f));
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void The_ad_block_shows_an_interstitial_then_gives_stars_and_the_ad_bomb_tapped_wipes_its_rows()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            var shows = Ads;
            var blocks = NewFaller("#######");
            // The ad behaviour is put on the fifth block of the full-row piece.
            blocks[4].BlockExtension = new AdBlockExtension(blocks[4], Scene<BlockAd>(), level);
            Assert.True(session.RunUntil(() => gameData.StarCount.Value > 0 && NextRound(), 20f));
            // The stars given after the interstitial fall within the GameRules range for an ad
            // block.
            Assert.InRange(gameData.StarCount.Value, GameRules.AdBlockStarMin, GameRules.AdBlockStarMax);
            Assert.True(Ads > shows);

            shows = Ads;
            // Cells in rows 0 to 2 are drawn so the ad bomb has rows to wipe.
            Draw((0, 0), (1, 0), (2, 0), (0, 1), (1, 1), (0, 2));
            var adBomb = Scene<InGameAdBomb>();
            adBomb.Appear(new Vector2Int(4, 0));
            Assert.Null(session.Tap(4, 0));
            // Tapping the bomb's cell shows an ad, pauses the level, then explodes. The wait lasts
            // until play resumes with (0,0) cleared.
            Assert.True(session.RunUntil(() => !level.Paused && !level.Grid[0, 0].Enabled, 5f));
            Assert.True(Ads > shows);
            // None of the bottom IngameAdBombExplodedRowAmount rows keeps any enabled cell.
            Assert.DoesNotContain(Enumerable.Range(0, GameRules.IngameAdBombExplodedRowAmount), y => Enumerable.Range(0, 7).Any(x => level.Grid[x, y].Enabled));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void Pause_stops_time_until_resumed_restart_starts_afresh_and_main_menu_syncs()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            // The instant-drop bonus gives a score above 0, which the restart must reset.
            Assert.Null(session.Click("DropButton"));
            Assert.Null(session.Click("PauseButton"));
            Assert.Equal(0f, Time.timeScale);
            // The piece's position is recorded while paused, to show it doesn't move.
            var at = level.Faller.Blocks.Select(b => b.Coordinate).ToList();
            // A second owner of the pause keeps it while the menu is closed.
            level.SetPaused(this, true);
            Assert.Null(session.Click("ResumeButton"));
            session.Wait(2f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(at, level.Faller.Blocks.Select(b => b.Coordinate));
            level.SetPaused(this, false);
            // Releasing the last owner restarts time at once.
            Assert.Equal(1f, Time.timeScale);
            session.Wait(level.Interval * 2);
            // Two intervals later the piece has fallen.
            Assert.NotEqual(at, level.Faller.Blocks.Select(b => b.Coordinate));

            Assert.True(gameData.ClassicScore.Value > 0);
            Assert.Null(session.Click("PauseButton"));
            Assert.Null(session.Click("RestartButton"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0, gameData.ClassicScore.Value);
            // After a restart, the only enabled cells on the 7x14 board are those of the new
            // piece.
            Assert.Equal(level.Faller.Blocks.Count, Enumerable.Range(0, 7).Sum(x => Enumerable.Range(0, 14).Count(y => level.Grid[x, y].Enabled)));

            var syncs = 0;
            // Counts successful syncUserData calls the server logs. The callback may run on a
            // server thread, so the counter is raised atomically.
            Play.Server.Log = line => { if (line.StartsWith("/user/syncUserData -> 200")) System.Threading.Interlocked.Increment(ref syncs); };
            try
            {
                Assert.Null(session.Click("PauseButton"));
                Assert.Null(session.Click("MainMenuButton"));
                Assert.True(session.RunUntil(() => session.ActiveScene == "MainMenu" && syncs > 0, 10f));
            }
            finally
            {
                // Cleared so later tests don't feed this counter.
                Play.Server.Log = null;
            }
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_game_left_midway_is_continued_from_the_popup_and_new_game_starts_fresh()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            // The full row clears and the lone block falls to (0,0), which gives a score and a
            // cell the continued game must bring back.
            NewFaller("#######", "#......");
            Assert.True(session.RunUntil(() => gameData.ClassicScore.Value > 0 && NextRound(), 20f));
            var score = gameData.ClassicScore.Value;
            var stars = gameData.StarCount.Value;
            Assert.Null(session.Click("PauseButton"));
            Assert.Null(session.Click("MainMenuButton"));
            Assert.True(session.RunUntil(() => session.ActiveScene == "MainMenu", 10f));
            session.Wait(1f);

            Assert.Null(session.Click("PlayButton"));
            // Leaving a game midway makes Play open the continue popup, not start a new game.
            Assert.NotNull(session.Find<ContinuePopupView>());
            Assert.Null(session.Click("ContinueButton"));
            Assert.True(session.RunUntil(InGame, 10f));
            session.Frames(2);
            Assert.Equal(GameMode.Classic, gameData.GameMode.Value);
            Assert.Equal(score, gameData.ClassicScore.Value);
            Assert.Equal(stars, gameData.StarCount.Value);
            Assert.True(Play.Level.Grid[0, 0].Enabled);
            Assert.Equal(score.ToString("n0"), ScoreShown);
            // The continued game is back at the Medium interval.
            Assert.Equal(GameRules.DifficultyList[(int)Difficulty.Medium], Play.Level.Interval);

            Assert.Null(session.Click("PauseButton"));
            Assert.Null(session.Click("MainMenuButton"));
            Assert.True(session.RunUntil(() => session.ActiveScene == "MainMenu", 10f));
            session.Wait(1f);
            // A new game of a later run (the mode starts at None) is Classic and starts at the first difficulty
            // (2-high pieces, no hard blocks) whatever the save's stars.
            var save = Play.Resolve<SavableLevelStateData>();
            // A large star count is written to the save, so the new game can show it ignores the
            // save.
            save.SavableLevelState.StarCount = 60;
            save.Save();
            // A relaunch rebuilds the game's state and keeps the preferences file, so GameData
            // must be resolved again from the new container.
            session = Play.Relaunch();
            gameData = Play.Resolve<GameData>();
            Assert.Null(session.Click("PlayButton"));
            Assert.Null(session.Click("NewGameButton"));
            Assert.True(session.RunUntil(InGame, 10f));
            Assert.Equal(GameMode.Classic, gameData.GameMode.Value);
            Assert.Equal(0, gameData.ClassicScore.Value);
            Assert.Equal(0, gameData.StarCount.Value);
            Assert.False(Play.Level.Grid[0, 0].Enabled);
            // First-difficulty pieces span at most two rows.
            Assert.True(Play.Level.Faller.Blocks.Select(b => b.Coordinate.y).Distinct().Count() <= 2);
            Assert.DoesNotContain(Play.Level.Faller.Blocks, b => b.Block.BlockExtension is HardBlockExtension);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_classic_score_above_the_best_is_stored_and_its_banner_shows_once_a_game()
        {
            // A stored best of 100 for Medium is what the first drop bonus has to beat.
            var session = Play.StartGame(() => ObscuredPrefs.SetLong("HighScoreMedium", 100));
            var gameData = Play.Resolve<GameData>();
            var banner = session.Find<HighScoreNotificationView>().transform.GetChild(0).gameObject;
            Assert.False(banner.activeSelf);
            Assert.Null(session.Click("DropButton"));
            Assert.True(banner.activeSelf);
            // The new best is written to the preferences as soon as it is reached.
            Assert.Equal(gameData.ClassicScore.Value, ObscuredPrefs.GetLong("HighScoreMedium"));
            Assert.True(session.RunUntil(() => !banner.activeSelf, 6f));

            // A second scoring in the same game beats the best again.
            NewFaller("#######");
            var best = gameData.ClassicScore.Value;
            Assert.True(session.RunUntil(() => gameData.ClassicScore.Value > best, 20f));
            session.Frames(1);
            // The banner stays hidden this time, though the stored best still follows the score.
            Assert.False(banner.activeSelf);
            Assert.Equal(gameData.ClassicScore.Value, ObscuredPrefs.GetLong("HighScoreMedium"));
        }
    }
}
