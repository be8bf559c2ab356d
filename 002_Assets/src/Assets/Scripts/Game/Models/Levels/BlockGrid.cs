/*
 * A block-typed game grid that adds no members of its own.
 */
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Helpers.GridSystem;

namespace Assets.Scripts.Game.Models.Levels
{
    public class BlockGrid : GameGrid<Block>
    {
    }
}
