/*
 * Standard behaviour whose toggling is also blocked while Locked is set; callers may change Locked
 * at any time.
 */
namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public class TutorialBlockExtension : StandardBlockExtension
    {
        public bool Locked { get; set; }

        public override bool CanBeToggled => base.CanBeToggled && !Locked;

        public TutorialBlockExtension(Block block, bool locked) : base (block)
        {
            Locked = locked;
        }
    }
}
