/*
 * Gives a block durability that each hit lowers by one, killing it at zero; Durability is reactive
 * so observers see each change.
 */
using UniRx;

namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public class HardBlockExtension : BlockExtension
    {
        public IntReactiveProperty Durability { get; private set; }

        public int StartDurability { get; private set; }

        public override bool CanBeToggled => false;

        public HardBlockExtension(Block block, int startDurability) : base(block)
        {
            Durability = new IntReactiveProperty(startDurability);
            StartDurability = startDurability;
        }

        public override bool Overlap(Block other)
        {
            return false;
        }

        public override void Hit()
        {
            // A start of 2 takes two hits; a start of 0 or less kills on the first hit without
            // going negative.
            if (Durability.Value > 0)
            {
                Durability.Value -= 1;
            }

            if (Durability.Value <= 0)
            {
                Block.Kill();
            }
        }
    }
}
