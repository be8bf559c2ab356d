/*
 * When the injected ad bomb reports its ad is over, every cell in a band of rows starting at the
 * bomb's row is disabled. The shared drop loop then runs with falling-piece blocks excluded and
 * row destruction skipped. While that coroutine runs, taps on the level return None instead of
 * reaching the base interaction.
 */
using Assets.Scripts.Game.Models.Bombs;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels.Types;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Models.Levels
{
    public class InGameAdBombSpawningLevelManager : LiquidSpawningLevelManager
    {
        private InGameAdBomb _adBomb;
        /// <summary>
        /// True only while DropAfterExplodeLoop is running.
        /// </summary>
        private bool _dropping;

        [Inject]
        public void Initialize(InGameAdBomb adBomb)
        {
            _adBomb = adBomb;
            _adBomb.OnAdOver += AdBombOnExplode;
        }

        public override LevelInteractionResult Interact(Vector2Int loc)
        {
            if (_dropping)
            {
                return LevelInteractionResult.None;
            }
            return base.Interact(loc);
        }

        private void AdBombOnExplode()
        {
            var row = _adBomb.CurrentIndex.y;
            // The band starts at the bomb's row and goes upward. For example, bomb row 4 with an
            // amount of 2 disables rows 4 and 5.
            for (int i = row; i < row + GameRules.IngameAdBombExplodedRowAmount; i++)
            {
                for (int col = 0; col < Grid.Dimensions.x; col++)
                {
                    Grid[col, i].Enabled = false;
                }
            }

            // Disabling happens synchronously; only the dropping is spread over frames.
            StartCoroutine(DropAfterExplodeLoop());
        }

        private IEnumerator DropAfterExplodeLoop()
        {
            _dropping = true;
            // Falling-piece blocks are left where they are, and no rows are cleared by this drop.
            yield return DropAndDestroyRowsLoop(true, true);
            _dropping = false;
        }
    }
}
