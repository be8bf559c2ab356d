/*
 * Helpers that fetch a block's tutorial extension and lock or unlock it across a whole block
 * array.
 */
namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public static class TutorialBlockExtensions
    {
        public static TutorialBlockExtension GetTutorialBlockExtension(this Block block)
        {
            // The as cast gives null when the block has another kind of extension or none, so
            // callers must check.
            return block.BlockExtension as TutorialBlockExtension;
        }

        public static void SetAllTutorialBlocksLocked(this Block[] blocks, bool locked)
        {
            foreach (var block in blocks)
            {
                var extension = block.GetTutorialBlockExtension();
                // Blocks without a tutorial extension are skipped.
                if (extension != null)
                {
                    extension.Locked = locked;
                }
            }
        }
    }
}
