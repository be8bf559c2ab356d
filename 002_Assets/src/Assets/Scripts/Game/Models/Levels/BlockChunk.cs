/*
 * Keeps a list of block records and reads or rewrites their coordinates in list order, so
 * coordinates returned by GetCoords line up by index with those passed back to SetCoords.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Levels
{
    public class BlockChunk
    {
        public List<BlockData> Blocks { get; private set; }

        public BlockChunk()
        {
            Blocks = new List<BlockData>();
        }

        public float GetChunkHeight()
        {
            var list = Blocks.Select(block => block.Coordinate).ToList();
            // The height is the gap between the highest and lowest row, so blocks on one row give
            // 0. An empty chunk makes Max throw.
            return list.Max(coord => coord.y) - list.Min(coord => coord.y);
        }

        public IList<Vector2Int> GetCoords()
        {
            return Blocks.Select(block => block.Coordinate).ToList();
        }

        public void SetCoords(IList<Vector2Int> newCoords)
        {
            // newCoords needs at least as many entries as Blocks.
            for (int i = 0; i < Blocks.Count; i++)
            {
                Blocks[i].Coordinate = newCoords[i];
            }
        }
    }
}
