/*
 * Keeps the state that block views need while rows are cleared and blocks interact: the views,
 * groups of cleared rows, and sequences of blocks keyed by an integer id. The level manager's
 * row-cleared event rebuilds the row groups, so each query answers for the most recent clear only.
 * Sequences live until the caller removes them by id. A static helper picks a wipe direction from
 * the clock and the row.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
    public class BlockViewData
    {
        [System.Serializable]
        public class MaterialOverrideEntry
        {
            public Material Original;
            public Material Override;
        }

        /// <summary>
        /// Starts empty and is only ever filled by outside code; nothing in this class reads it.
        /// </summary>
        public ICollection<Views.Blocks.BlockView> BlockViews { get; private set; }
        /// <summary>
        /// Maps a sequence id to its blocks, in the order they were appended.
        /// </summary>
        private readonly Dictionary<int, List<Block>> _interactionMap;
        /// <summary>
        /// Each inner list is one run of adjacent cleared rows from the latest clear event.
        /// </summary>
        private readonly IList<IList<int>> _lastClearedRowGroups; 
        private readonly LevelManager _levelManager;

        public BlockViewData(LevelManager levelManager)
        {
            _levelManager = levelManager;
            _interactionMap = new Dictionary<int, List<Block>>();
            _lastClearedRowGroups = new List<IList<int>>();
            BlockViews = new List<Views.Blocks.BlockView>();
            
            _levelManager.OnRowsCleared += OnRowsCleared;
        }
        
        /// <summary>
        /// Detaches the handler only while the manager still exists; the implicit Unity object
        /// check treats a destroyed manager as false.
        /// </summary>
        ~BlockViewData()
        {
            if (_levelManager)
            {
                _levelManager.OnRowsCleared -= OnRowsCleared;
            }
        }

        /// <summary>
        /// Walks the rows from last to first and starts a new group whenever a row's Y is not
        /// exactly one above the previous one. Rows with Y 5, 4, 2 are visited as 2, 4, 5 and give
        /// the groups [2] and [4, 5]. Earlier groups are dropped first.
        /// </summary>
        void OnRowsCleared(RowsClearedInfo rowsClearedInfo)
        {
            _lastClearedRowGroups.Clear();
            var prevRow = -1;
            for (int i = rowsClearedInfo.Rows.Count - 1; i >= 0; i--)
            {
                var rowInfo = rowsClearedInfo.Rows[i];
                if (prevRow < 0 || rowInfo.Y - prevRow != 1)
                {
                    _lastClearedRowGroups.Add(new List<int>());
                }
                _lastClearedRowGroups[_lastClearedRowGroups.Count - 1].Add(rowInfo.Y);
                prevRow = rowInfo.Y;
            }
        }
        
        /// <summary>
        /// Returns null when no group from the last clear holds y.
        /// </summary>
        public IList<int> GetCointainingClearedRowGroup(int y)
        {
            return _lastClearedRowGroups.FirstOrDefault(rowGroup => rowGroup.Contains(y));
        }

        /// <summary>
        /// Scans every sequence and returns the first list holding the block, or null; the live
        /// list is returned, so later appends show up in it.
        /// </summary>
        public IList<Block> GetContainingSequence(Block block)
        {
            foreach (var entry in _interactionMap)
            {
                if (entry.Value.Contains(block))
                {
                    return entry.Value;
                }
            }
            return null;
        }
        
        /// <summary>
        /// The first append for an id creates its list.
        /// </summary>
        public void AppendSequence(int id, Block block)
        {
            if (_interactionMap.TryGetValue(id, out var seq))
            {
                seq.Add(block);
            }
            else
            {
                _interactionMap.Add(id, new List<Block> {block});
            }
        }

        public void RemoveSequence(int id)
        {
            _interactionMap.Remove(id);
        }

        /// <summary>
        /// Flips every half second, and flips again between even and odd rows. At time 3.7, row 2
        /// gives false and row 3 gives true.
        /// </summary>
        public static bool GetWipeDirectionForFrame(int y)
        {
            return (Time.time - (int) Time.time > 0.5f) ^ (y % 2 == 0); 
        }
    }
}
