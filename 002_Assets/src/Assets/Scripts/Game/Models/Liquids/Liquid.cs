/*
 * Moves a liquid drop down one grid column, one cell per BlockTravelDuration seconds. Each cell it
 * reaches at or above TargetY becomes an enabled, spilled block, and the drop hides itself once it
 * passes below TargetY. Spill sets the start cell and the target row, which is the lowest disabled
 * cell in that column, then activates the object so Update starts running. GridIndexReached fires
 * for each new cell and OnSpill fires once per spill. Whenever the level manager reports
 * initialization, the object is hidden.
 */
#region Imports

using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Util;
using UnityEngine;
using Zenject;

#endregion

namespace Assets.Scripts.Game.Models.Liquids
{
    /// <summary>
    /// Simple wrapper on a GameObject with additional info.
    /// </summary>
    public class Liquid : MonoBehaviour
    {
        public float Timer { get; private set; }

        private LevelManager _levelManager;

        public float TargetY { get; private set; }
        public float BlockTravelDuration { get; set; } //seconds

        public bool Active => gameObject.activeSelf;

        private Vector2Int _gridIndex;

        [Inject]
        public void Initialize(LevelManager levelManager)
        {
            _levelManager = levelManager;
            _levelManager.OnLevelInitilized += () => gameObject.SetActive(false);
        }

        private void Update()
        {
            // Accumulates frame time; at most one cell is stepped per frame.
            Timer += Time.deltaTime;
            // The small tolerance lets a step happen just before the full duration. Subtracting
            // the duration keeps the leftover time: with a duration of 0.1 and a timer of 0.13,
            // 0.03 carries into the next step.
            if (BlockTravelDuration - Timer < .001f)
            {
                Timer -= BlockTravelDuration;
                // The start cell itself is never filled; the first cell filled is the one below
                // it.
                GridIndex = GridIndex + Vector2Int.down;
                // The first step below TargetY deactivates the object, which stops Update.
                if (GridIndex.y >= TargetY)
                {
                    var block = _levelManager.Grid[GridIndex];
                    block.Type = BlockType.Spilled;
                    block.transform.localPosition = _levelManager.Grid.GetIndexLocation(GridIndex);
                    block.Enabled = true;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        public void Spill(Vector2Int startingPos)
        {
            Timer = 0f;
            // Written to the field so no GridIndexReached event fires for the start cell.
            _gridIndex = startingPos;

            // Stays 0 when every cell from the bottom up to the start row is enabled.
            TargetY = 0;

            // Scans from the bottom up, so the lowest disabled cell becomes the target.
            for (int i = 0; i <= startingPos.y; i++)
            {
                if (!_levelManager.Grid[startingPos.x, i].Enabled)
                {
                    TargetY = i;
                    break;
                }
            }

            gameObject.SetActive(true);
            OnSpill.SafeInvoke(startingPos);
        }

        public Vector2Int GridIndex
        {
            get { return _gridIndex; }
            private set
            {
                // Assigning the current index again raises no event.
                if (_gridIndex == value) return;
                _gridIndex = value;
                GridIndexReached.SafeInvoke(value);
            }
        }

        public event System.Action<Vector2Int> GridIndexReached;
        public event System.Action<Vector2Int> OnSpill;
    }
}
