/*
 * Turns a block into an ad trigger. It parents a BlockAd under the block, links it through
 * CurrentBlock, shows it and listens for the block being disabled. Hitting the block kills it and
 * fires the ad. Disabling it fires the ad only when the level reports its bomb-dropped status;
 * otherwise it removes the ad unseen. Either way the block reverts to the standard extension.
 */
using Assets.Scripts.Game.Models.Ads;
using Assets.Scripts.Game.Models.Levels;

namespace Assets.Scripts.Game.Models.Blocks.BlockModels
{
    public class AdBlockExtension : BlockExtension
    {
        private LevelManager _levelManager;
        private readonly BlockAd _blockAd;
        private bool _adFired;

        public AdBlockExtension(Block block, BlockAd blockAd, LevelManager levelManager) : base(block)
        {
            _levelManager = levelManager;
            _blockAd = blockAd;

            _blockAd.transform.SetParent(Block.transform);
            _blockAd.transform.localPosition = UnityEngine.Vector3.zero;
            _blockAd.transform.localRotation = UnityEngine.Quaternion.identity;
            _blockAd.transform.localScale = UnityEngine.Vector3.one;

            _blockAd.CurrentBlock = Block;
            _blockAd.gameObject.SetActive(true);

            RegisterEvents();
        }

        ~AdBlockExtension()
        {
            UnregisterEvents();
        }

        private void BlockOnEnabledChanged(bool isEnabled)
        {
            if (isEnabled)
            {
                return;
            }

            // When the status is off, the ad is removed unseen and the handler is detached, so
            // later toggles have no effect.
            if (_levelManager.GetBlockBombDroppedStatus())
            {
                FireAd();
            }
            else
            {
                UnregisterEvents();
                _blockAd.Hide();
                Block.BlockExtension = null;
            }
        }

        public override bool CanBeToggled => false;

        public override bool Overlap(Block other)
        {
            return false;
        }

        public override void Hit()
        {
            Block.Kill();
            FireAd();
        }

        private void FireAd()
        {
            // Hit and disabling can both reach here; the flag stops the ad from firing twice.
            if (_adFired)
            {
                return;
            }

            _adFired = true;
            UnregisterEvents();
            _blockAd.FireAd();
            Block.BlockExtension = null;
        }

        private void RegisterEvents()
        {
            Block.EnabledChanged += BlockOnEnabledChanged;
        }

        private void UnregisterEvents()
        {
            Block.EnabledChanged -= BlockOnEnabledChanged;
        }
    }
}
