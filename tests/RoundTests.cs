/*
 * Follows single rounds of the Game scene. Each test starts through Play.StartGame and uses
 * Play.FillUnderFaller so the falling piece completes rows 0 to 2. It waits with session.RunUntil
 * on level events, and checks score, stars, badge levels and hard-block hits against GameRules and
 * GameData. The same landing is checked again through the save read back from preferences.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A round of the Game scene as the player builds it: the faller, drawing, landing, rows, stars, death and the save.</summary>
    public class RoundTests
    {
        [Fact]
        public void A_round_falls_is_drawn_in_lands_clears_rows_and_the_next_one_can_be_drawn()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            Assert.Equal(GameMode.Classic, gameData.GameMode.Value);
            // A fresh game runs Classic at the Medium fall interval.
            Assert.Equal(GameRules.DifficultyList[(int)Difficulty.Medium], level.Interval);

            var top = level.Faller.Blocks.Max(b => b.Coordinate.y);
            // Two intervals are enough for the piece's top to drop at least one row.
            session.Wait(level.Interval * 2);
            Assert.True(level.Faller.Blocks.Max(b => b.Coordinate.y) < top);

            var fallerCell = level.Faller.Blocks[0].Coordinate;
            // Cells of the falling piece, and the one three above it, refuse input.
            Assert.Equal(LevelInteractionResult.None, level.Interact(fallerCell));
            Assert.Equal(LevelInteractionResult.None, level.Interact(fallerCell + Vector2Int.up * 3));
            Assert.Equal(LevelInteractionResult.Draw, level.Interact(new Vector2Int(0, 0)));
            // Tapping a drawn cell erases it, so the same cell answers Draw then Erase.
            Assert.Equal(LevelInteractionResult.Erase, level.Interact(new Vector2Int(0, 0)));
            level.SetPaused(this, true);
            // While paused, the level ignores input.
            Assert.Equal(LevelInteractionResult.None, level.Interact(new Vector2Int(0, 0)));
            level.SetPaused(this, false);

            var cleared = new List<RowsClearedInfo>();
            level.OnRowsCleared += cleared.Add;
            var scoreBefore = gameData.ClassicScore.Value;
            // FillUnderFaller taps the cells below the piece in rows 0 to 2. In each column it
            // leaves as many cells free as that column has piece blocks, so a piece landing on the
            // floor completes exactly those three rows.
            Play.FillUnderFaller(session);
            Assert.True(session.RunUntil(() => cleared.Count > 0, 15f));
            Assert.Equal(new[] { 0, 1, 2 }, cleared[0].Rows.Select(r => r.Y).OrderBy(y => y));
            Assert.Equal(scoreBefore + GameRules.CalculateRowPoints(cleared[0]).Sum(), gameData.ClassicScore.Value);
            // During the post-round phase after a clear, input is refused.
            Assert.Equal(LevelInteractionResult.None, level.Interact(new Vector2Int(0, 0)));

            Assert.True(session.RunUntil(() => !level.PostRound && level.Faller.Blocks.Count > 0, 10f));
            Assert.Null(session.Tap(3, 0));
            Assert.True(level.Grid[3, 0].Enabled);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_round_left_on_the_death_row_is_lost()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            var lost = false;
            // Each OnLevelOver call ORs its failure into the flag.
            level.OnLevelOver += success => lost |= !success;
            // A column drawn up to the faller's lowest cell stops it where it spawned.
            var lowest = level.Faller.Blocks.OrderBy(b => b.Coordinate.y).First().Coordinate;
            for (var y = 0; y < lowest.y; y++)
                Assert.Equal(LevelInteractionResult.Draw, level.Interact(new Vector2Int(lowest.x, y)));

            // The piece ends on or above row 10, the death rows, which loses the round.
            Assert.True(session.RunUntil(() => lost, 10f));
            var grid = Play.Level.Grid;
            Assert.Contains(Enumerable.Range(0, 7), x => Enumerable.Range(10, grid.Dimensions.y - 10).Any(y => grid[x, y].Enabled));
        }

        [Fact]
        public void Stars_count_toward_the_badge_and_hard_blocks_take_their_hits()
        {
            // With 9 stars stored, the stars from this round take the badge from level 0 to 1.
            var session = Play.StartGame(() => CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetLong(GameData.TotalStarCountPref, 9));
            var level = Play.Level;
            var gameData = Play.Resolve<GameData>();
            var badges = new List<int>();
            gameData.OnBadgeLevelUp += badges.Add;

            var blocks = level.Faller.Blocks.Select(b => b.Block).ToList();
            blocks[0].HasStar = true;
            var stars = blocks.Count(b => b.HasStar);
            // The hard block is the last block without a star, so a star block never carries the
            // extension.
            var hard = blocks.Last(b => !b.HasStar);
            hard.BlockExtension = new HardBlockExtension(hard, 2);
            var destroyed = new List<Block>();
            // BlockDestroyed is static, so the handler is removed in finally to leave no listener
            // for other tests.
            Block.BlockDestroyed += destroyed.Add;
            try
            {
                var scoreBefore = gameData.ClassicScore.Value;
                var cleared = new List<RowsClearedInfo>();
                level.OnRowsCleared += cleared.Add;
                Play.FillUnderFaller(session);
                Assert.True(session.RunUntil(() => cleared.Count > 0 && !level.PostRound, 20f));

                Assert.Equal(stars, gameData.StarCount.Value);
                Assert.Equal(9 + stars, gameData.TotalStarCount.Value);
                Assert.Equal(new[] { 1 }, badges);
                // A durability of 2 takes one hit from the clear, so the block survives and stays
                // enabled.
                Assert.DoesNotContain(hard, destroyed);
                Assert.True(hard.Enabled);
                Assert.Equal(scoreBefore + GameRules.CalculateRowPoints(cleared[0]).Sum(), gameData.ClassicScore.Value);
            }
            finally
            {
                Block.BlockDestroyed -= destroyed.Add;
            }
        }

        [Fact]
        public void A_landed_round_is_saved_and_read_back()
        {
            var session = Play.StartGame();
            var level = Play.Level;
            Play.FillUnderFaller(session);
            var dropped = false;
            // Waits for OnDrop so the save has been written.
            level.OnDrop += () => dropped = true;
            Assert.True(session.RunUntil(() => dropped, 15f));
            // One more frame lets the save complete before it is read.
            session.Frames(1);

            // A new instance reads the save back from preferences, not from the game's own object.
            var saved = new SavableLevelStateData();
            Assert.True(saved.SaveExists);
            var state = saved.SavableLevelState;
            Assert.Equal(GameMode.Classic, state.GameMode);
            Assert.Equal(Play.Resolve<GameData>().ClassicScore.Value, state.Score);
            Assert.Equal(level.Grid.Dimensions, state.Dimensions);
            var enabled = new List<Vector2Int>();
            level.Grid.ForEach((c, b) => { if (b.Enabled) enabled.Add(c); });
            // Both sides are sorted by row then column, so only the set of enabled cells is
            // compared, not their order.
            Assert.Equal(enabled.OrderBy(c => c.y).ThenBy(c => c.x), state.Blocks.Where(b => b.Enabled).Select(b => b.Coordinate).OrderBy(c => c.y).ThenBy(c => c.x));
        }
    }
}
