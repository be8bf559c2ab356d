using System;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Utility;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Bombs
{
    /// <summary>
    /// A bomb that is dropped onto a given column and can only be used again after a cooldown.
    /// </summary>
    public class BlockBomb : Bomb
    {
        private DateTime _lastUsedTime;

        private void Awake()
        {
            // The cooldown runs from creation, so the bomb is unavailable for its first 20
            // seconds.
            _lastUsedTime = PliqUtils.CurrentTime;
        }

        public void DropToColumn(int column)
        {
            SpawnPoint = transform.position;
            // Targets the column's cell at row index 0.
            TargetPoint = LevelManager.Grid.GetIndexLocation(new Vector2Int(column, 0));
            Drop(GameRules.BombWipedRowAmount);
        }

        public bool CheckBlockBombRequirements()
        {
            // Strictly more than 20 seconds since last use. This shares AdBombFrequency with the
            // ad bomb.
            return PliqUtils.CurrentTime.Subtract(_lastUsedTime).TotalSeconds > GameRules.AdBombFrequency;
        }

        public void SetLastBombUsedTime()
        {
            // DropToColumn does not reset the cooldown, so this must be called after a drop.
            _lastUsedTime = PliqUtils.CurrentTime;
        }
    }
}
