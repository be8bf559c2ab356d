/*
 * Default block behaviour: a hit kills the block, and no overlap is reported.
 */
namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public class StandardBlockExtension : BlockExtension
    {
        /// <summary>
        /// Basis blocks can always toggle; other types only while disabled, and Unstable blocks
        /// never.
        /// </summary>
        public override bool CanBeToggled => Block.Type == BlockType.Basis || (!Block.Enabled && Block.Type != BlockType.Unstable);

        public StandardBlockExtension(Block block) : base(block)
        {
        }

        public override bool Overlap(Block other)
        {
            return false;
        }

        public override void Hit()
        {
            Block.Kill();
        }
    }
}
