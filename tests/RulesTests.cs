/*
 * Pins the game's pure rules to fixed inputs and expected outputs: points, badge ranks, the shape
 * of a generated level, grid queries and shifts, and weighted picks. Only the grid test uses scene
 * objects; its asserts share one 3×3 board and change it as they go, so their order matters.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.GridSystem;
using Assets.Scripts.Helpers.Math;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules the rounds rest on: points, badges, level generation, the grid and chances.</summary>
    public class RulesTests
    {
        [Fact]
        public void Points_follow_the_tables()
        {
            // Three rows at heights 0, 11 and 1 give one entry each, in row order: 100, 0 and 145.
            var rows = new RowsClearedInfo { Rows = new List<RowInfo> { new RowInfo { Y = 0 }, new RowInfo { Y = 11 }, new RowInfo { Y = 1 } } };
            Assert.Equal(new[] { 100, 0, 145 }, GameRules.CalculateRowPoints(rows));

            // Drop points fall as the count rises: 3 gives 200, 5 gives 150 and 40 gives nothing.
            Assert.Equal(200, GameRules.CalculateInstantDropPoints(3));
            Assert.Equal(150, GameRules.CalculateInstantDropPoints(5));
            Assert.Equal(0, GameRules.CalculateInstantDropPoints(40));

            // A single hard block scores nothing; 2 score 45 and 9 score 90.
            Assert.Equal(0, GameRules.CalculateHardBlockPoints(1));
            Assert.Equal(45, GameRules.CalculateHardBlockPoints(2));
            Assert.Equal(90, GameRules.CalculateHardBlockPoints(9));
        }

        [Fact]
        public void Badges_take_more_stars_each_rank()
        {
            int remainder;
            // 149 stars sit in badge 14 with 9 left over, which the out parameter returns.
            Assert.Equal(14, GameRules.CalculateBadge(149, out remainder));
            Assert.Equal(9, remainder);
            // Thresholds are inclusive: 150 and 239 both give badge 15, and exactly 240, the total
            // reported for badge 16, reaches it.
            Assert.Equal(15, GameRules.CalculateBadge(150));
            Assert.Equal(15, GameRules.CalculateBadge(239));
            Assert.Equal(16, GameRules.CalculateBadge(240));
            Assert.Equal(240, GameRules.GetTotalStarsRequiredForBadge(16));
            // A million stars stops at badge 75.
            Assert.Equal(75, GameRules.CalculateBadge(1000000));
        }

        [Fact]
        public void A_level_has_an_empty_basis_and_a_faller_hanging_from_its_top()
        {
            // Fifty generations are checked so the shape rules hold over repeated calls, not just
            // one.
            for (var i = 0; i < 50; i++)
            {
                var level = GameRules.GetLevel(0);
                Assert.Equal(new Vector2Int(7, 2), level.Basis.Dimensions);
                Assert.DoesNotContain(level.Basis.BlockInfos, b => b.Exists);
                Assert.Equal(10, level.FallerSpawnOffset);

                var faller = level.Faller;
                Assert.Equal(new Vector2Int(7, 3), faller.Dimensions);
                Assert.Contains(faller.BlockInfos, b => !b.Exists);
                for (var x = 0; x < 7; x++)
                {
                    // Reads column x from the top row down, and the leading run of blocks must
                    // hold all of them: top-down true, true, false passes, while true, false, true
                    // fails with 1 against 2.
                    var column = Enumerable.Range(0, 3).Select(y => faller.GetBlockInfo(new Vector2Int(x, 2 - y)).Exists).ToList();
                    Assert.Equal(column.TakeWhile(e => e).Count(), column.Count(e => e));
                }
            }
        }

        [Fact]
        public void Grid_finds_islands_closed_rows_and_refuses_blocked_shifts()
        {
            EngineLoop.Reset();
            // Every cell gets a Block, so nothing is null until the test clears cells itself;
            // Enabled marks the filled ones.
            var grid = new GameObject("Grid").AddComponent<BlockGrid>();
            grid.Dimensions = new Vector2Int(3, 3);
            grid.SizePerElement = Vector2.one;
            grid.Init();
            for (var y = 0; y < 3; y++)
                for (var x = 0; x < 3; x++)
                    grid[x, y] = new GameObject("Block").AddComponent<Block>();
            // Row 0: # . #   row 1: # # #   row 2: . . #
            foreach (var cell in new[] { (0, 0), (2, 0), (0, 1), (1, 1), (2, 1), (2, 2) })
                grid[cell.Item1, cell.Item2].Enabled = true;

            // Row 0's gap at column 1 lies under the filled (1,1), and that row is expected to be
            // both incomplete and closed; the full row 1 is not closed.
            Assert.True(grid.RowIsIncomplete(0));
            Assert.True(grid.RowIsClosed(0));
            Assert.False(grid.RowIsClosed(1));
            Assert.Equal(0, grid.FindHighestClosedRow(2));
            Assert.Equal(1, grid.FindClosedColumnWithMostSpaces(0, 2, 2));

            var top = grid[2, 2];
            // Moving (2,1) and (2,2) left fails as a whole because (1,1) is filled, and neither
            // block moves.
            Assert.False(grid.Shift(Vector2Int.left, new List<Vector2Int> { new Vector2Int(2, 1), new Vector2Int(2, 2) }));
            Assert.Same(top, grid[2, 2]);
            var moved = new List<Vector2Int> { new Vector2Int(2, 2) };
            // Alone, the top block moves into the disabled cell (1,2), and its GridIndex follows
            // it.
            Assert.True(grid.Shift(Vector2Int.left, moved));
            Assert.Same(top, grid[1, 2]);
            Assert.Equal(new Vector2Int(1, 2), top.GridIndex);

            // Empty cells hold null: one counts as a space, and a block shifts into one.
            grid[1, 0] = null;
            grid[0, 2] = null;
            Assert.Equal(1, grid.FindClosedColumnWithMostSpaces(0, 2, 2));
            // Moving (1,1) down puts that block in the null cell (1,0) and leaves null behind.
            Assert.True(grid.Shift(Vector2Int.down, new List<Vector2Int> { new Vector2Int(1, 1) }));
            Assert.Equal(new Vector2Int(1, 0), grid[1, 0].GridIndex);
            Assert.Null(grid[1, 1]);

            // A cell's centre sits half a cell above its bottom, whatever the cell's height.
            grid.SizePerElement = new Vector2(1, 2);
            // With cells 1 wide and 2 tall, row 1's bottom is at 2 and its centre at 3; column 0
            // of three lands at x = -1.
            Assert.Equal(new Vector2(-1, 3), grid.GetIndexLocation(new Vector2Int(0, 1)));

            // The three stacked cells of column 0 form one island, listed bottom-up although given
            // out of order; the lone (2,0) forms the other.
            var islands = GameGrid<Block>.SplitIslands(new List<Vector2Int>
                { new Vector2Int(0, 2), new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(2, 0) });
            Assert.Equal(2, islands.Count);
            Assert.Equal(new[] { 0, 1, 2 }, islands[0].Select(c => c.y));
        }

        [Fact]
        public void Chances_are_taken_in_list_order()
        {
            // A zero-chance entry is never picked even when listed first, so all 100 draws give
            // the certain one; a map holding only zero chances yields null.
            var map = new PossibilityMap<string> { new PossibleElement<string>("never", 0f), new PossibleElement<string>("always", 1f) };
            Assert.All(Enumerable.Range(0, 100), _ => Assert.Equal("always", map.Evaluate()));
            var none = new PossibilityMap<string> { new PossibleElement<string>("never", 0f) };
            Assert.Null(none.Evaluate());
        }
    }
}
