/*
 * On level completion it looks through the falling piece's blocks for a bomb extension. If one is
 * found, it marks the bomb as dropped and drops it. It then waits until the injected block bomb
 * object is inactive before running the base completion check.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Bombs;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Models.Levels
{
    public class BombSpawningLevelManager : BasicLevelManager
    {
        private BlockBomb _blockBomb;

        [Inject]
        public void Initialize(BlockBomb blockBomb)
        {
            _blockBomb = blockBomb;
        }

        public override IEnumerator LevelComplete(Action<bool> successCallback)
        {
            // Takes the first bomb extension in block order. Blocks without one are ignored.
            var bomberExtension = Faller.Blocks.Select(b => b.Block.BlockExtension).OfType<BombBlockExtension>()
                .Select(be => be).FirstOrDefault(be => be != null);
            if (bomberExtension != null)
            {
                // The dropped status is set before the bomb falls.
                SetBlockBombDroppedStatus(true);
                bomberExtension.DropBomb();
            }

            // The wait passes as soon as the bomb object is inactive, including when no bomb was
            // dropped.
            yield return new WaitUntil(() => !_blockBomb.gameObject.activeSelf);

            yield return base.LevelComplete(successCallback);
        }
    }
}
