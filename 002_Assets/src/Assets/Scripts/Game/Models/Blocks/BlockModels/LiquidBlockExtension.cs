/*
 * Holds a liquid that spills only when Pop is called from elsewhere; hits do nothing. Pop spills
 * at the block's index, disables the block (collecting any star), reverts it to the standard
 * extension and then raises OnPop.
 */
using System;
using Assets.Scripts.Game.Models.Liquids;
using Assets.Scripts.Helpers.Util;

namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public class LiquidBlockExtension : BlockExtension
    {
        private readonly Liquid _liquid;

        public event Action OnPop;

        public override bool CanBeToggled => false;

        public LiquidBlockExtension(Block block, Liquid liquidInstance) : base(block)
        {
            _liquid = liquidInstance;
        }

        public override bool Overlap(Block other)
        {
            return false;
        }

        public override void Hit()
        {
            return;
        }

        public void Pop()
        {
            _liquid.Spill(Block.GridIndex);
            Block.Enabled = false;
            Block.BlockExtension = null;

            OnPop.SafeInvoke();
        }
    }
}
