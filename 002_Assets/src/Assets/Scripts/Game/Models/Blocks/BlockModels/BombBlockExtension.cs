/*
 * Attaches a BlockBomb to a block, making the block untoggleable and unaffected by hits. DropBomb
 * is called from elsewhere; it releases the bomb, reverts the block to standard behaviour and
 * records the time of use.
 */
using Assets.Scripts.Game.Models.Bombs;

namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public class BombBlockExtension : BlockExtension
    {
        private readonly BlockBomb _blockBomb;

        public override bool CanBeToggled => false;

        public BombBlockExtension(Block block, BlockBomb blockBomb) : base(block)
        {
            _blockBomb = blockBomb;

            _blockBomb.transform.SetParent(block.transform);
            _blockBomb.transform.localPosition = UnityEngine.Vector3.zero;
            _blockBomb.transform.localRotation = UnityEngine.Quaternion.identity;
            _blockBomb.transform.localScale = UnityEngine.Vector3.one;
            _blockBomb.gameObject.SetActive(true);
        }

        public override bool Overlap(Block other)
        {
            return false;
        }

        public override void Hit()
        {
            return;
        }

        /// <summary>
        /// Uses GridIndex.x, so the bomb falls in the column the block occupies at that moment.
        /// </summary>
        public void DropBomb()
        {
            _blockBomb.DropToColumn(Block.GridIndex.x);
            Block.BlockExtension = null;
            _blockBomb.SetLastBombUsedTime();
        }
    }
}
