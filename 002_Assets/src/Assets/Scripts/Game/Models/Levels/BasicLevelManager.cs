using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.GridSystem;
using Assets.Scripts.Helpers.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Levels
{
    public class BasicLevelManager : LevelManager
    {
        public const float ClearRowDuration = 1.2f;
        public const float BlockFallDuration = .15f;

        public override IEnumerator LevelComplete(Action<bool> successCallback)
        {
            // Rows are dropped first; destruction is skipped when the bomb was dropped.
            yield return DropAndDestroyRowsLoop(false, IsWaCBombDropped);
            bool complete = true;
            for (int i = 0; i < Grid.Dimensions.x; i++)
            {
                // Any enabled block on the death height row makes the result a failure.
                if (Grid[i, CurrentDeathHeight].Enabled)
                {
                    complete = false;
                    break;
                }
            }

            successCallback.SafeInvoke(complete);
            yield return null;
        }

        /// <summary>
        /// Repeats dropping islands and clearing full rows until one pass neither moves nor clears
        /// anything, since each can enable the other.
        /// </summary>
        protected IEnumerator DropAndDestroyRowsLoop(bool excludeFallers = false, bool skipRowDestruction = false)
        {
            List<int> clearedRows = new List<int>();
            bool rowsDropped;

            // While we still have rows being dropped or destroyed, keep looping.
            do
            {
                // Reset all fields, the bombs can change evertything
                rowsDropped = false;

                // Grab all of our block islands into a nice list.
                List<Vector2Int> coords = new List<Vector2Int>();
                for (int i = 0; i < Grid.Dimensions.y; i++)
                {
                    for (int j = 0; j < Grid.Dimensions.x; j++)
                    {
                        var block = Grid[j, i];
                        // Empty and disabled cells are left out, so islands hold only live blocks.
                        if (block == null || !block.Enabled) continue;
                        if (excludeFallers && block.Type == BlockType.Faller) continue;
                        coords.Add(new Vector2Int(j, i));
                    }
                }

                var islands = GameGrid<Block>.SplitIslands(coords);
                int islandDropIteration = 0;

                // Each iteration we move one step down islands with no blocks beneath them.
                // If we cannot do that we remove the island after the last drop, fire events and
                // move onto dropping next set of islands.
                while (islands.Count > 0)
                {
                    islandDropIteration++;
                    for (int i = 0; i < islands.Count; i++)
                    {
                        // If we cannot shift the island down we consider it completed.
                        if (!Grid.Shift(Vector2Int.down, islands[i]))
                        {
                            // The index is stepped back so the item shifted into this slot is not
                            // skipped.
                            islands.RemoveAt(i--);
                            // Contact fires only for islands that fell at least one step before
                            // stopping.
                            if (islandDropIteration > 1)
                            {
                                FireIslandBlocksContactEvent();
                            }
                        }
                    }

                    // If there is no islands to drop for dropping, go to rows destruction.
                    if (islands.Count <= 0) break;
                    rowsDropped = true;

                    // Move the shifted blocks from their old height down to their target.
                    float fallTimer = BlockFallDuration;
                    while (fallTimer > -0.01f)
                    {
                        yield return null;
                        fallTimer -= Time.deltaTime;
                        foreach (var island in islands)
                        {
                            foreach (var block in island)
                            {
                                var blockTransform = Grid[block].transform;
                                var blockPos = blockTransform.localPosition;
                                // The offset goes from one cell height to zero over the fall; e.g.
                                // halfway through a cell of height 1 the block sits 0.5 above its
                                // target.
                                blockPos.y = Grid.GetIndexLocation(block).y +
                                             Mathf.Max(fallTimer / BlockFallDuration * Grid.SizePerElement.y, 0);
                                blockTransform.localPosition = blockPos;
                            }
                        }
                    }
                }

                // If row dropping still causing rows to be closed for reasons, remove them.
                clearedRows.Clear();
                if (!skipRowDestruction)
                {
                    RowsClearedInfo info = new RowsClearedInfo() { Rows = new List<RowInfo>() };

                    // Full rows are collected top to bottom.
                    for (int i = Grid.Dimensions.y - 1; i >= 0; i--)
                    {
                        if (!Grid.RowIsIncomplete(i, true))
                        {
                            clearedRows.Add(i);
                            info.Rows.Add(new RowInfo()
                            {
                                Y = i,
                                MixedRow = RowHasBothBasisAndFaller(i)
                            });
                        }
                    }

                    // After hit loop finished, wait for animation to finish.
                    if (clearedRows.Count > 0)
                    {
                        FireRowsClearedEvent(info);
                        foreach (var row in clearedRows)
                        {
                            for (int i = 0; i < Grid.Dimensions.x; i++)
                            {
                                Grid[i, row].Hit();
                            }
                        }

                        yield return new WaitForSeconds(ClearRowDuration);
                    }
                }
            } while (rowsDropped || clearedRows.Count > 0);

            // Move blocks to the ground.
            var min = excludeFallers
                ? Faller.Blocks.Min(block => block.Coordinate.y) - 2
                : Grid.Dimensions.y - 1;
            var lowestRow = Grid.FindHighestClosedRow(min);
            for (int i = 0; i < Grid.Dimensions.y; i++)
            {
                for (int j = 0; j < Grid.Dimensions.x; j++)
                {
                    var block = Grid[j, i];
                    if (block == null) continue;
                    if (excludeFallers && block.Type == BlockType.Faller) continue;
                    var coord = new Vector2Int(j, i);
                    block.transform.localPosition = Grid.GetIndexLocation(coord);
                    // Blocks at or under the highest closed row are locked as unstable; those
                    // above it settle as spilled.
                    block.Type = coord.y <= lowestRow ? BlockType.Unstable : BlockType.Spilled;
                    if (!block.Enabled)
                    {
                        // Disabled cells get a fresh standard extension.
                        block.BlockExtension = new StandardBlockExtension(block);
                    }
                }
            }

            FireBlockedRowsUpdated();
        }

        public override BlockSetData GenerateNextBasis(LevelBlocksData level)
        {
            var result = base.GenerateNextBasis(level);

            // If there is no space left, remove the block
            if (Grid.FindHighestClosedRow(Grid.Dimensions.y - 1) >= 0)
            {
                foreach (var info in result.BlockInfos)
                {
                    info.Exists = false;
                }

                return result;
            }

            return result;
        }
    }
}
