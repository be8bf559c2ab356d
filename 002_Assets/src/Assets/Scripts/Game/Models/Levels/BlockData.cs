/*
 * Pairs a block with a grid coordinate, exposed through the wrapped-vector interface.
 */
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Helpers.GridSystem;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Levels
{
    public class BlockData : IWrappedVector2Int
    {
        public Block Block { get; set; }

        public Vector2Int Coordinate { get; set; }
    }
}
