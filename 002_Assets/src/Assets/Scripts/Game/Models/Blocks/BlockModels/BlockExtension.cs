/*
 * Base for per-block behaviours; each instance holds the block it was built for and decides
 * toggle, overlap and hit handling.
 */
namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public abstract class BlockExtension
    {
        protected Block Block { get; private set; }

        public abstract bool CanBeToggled { get; }

        public abstract bool Overlap(Block other);

        public abstract void Hit();

        protected BlockExtension(Block block)
        {
            Block = block;
        }
    }
}
