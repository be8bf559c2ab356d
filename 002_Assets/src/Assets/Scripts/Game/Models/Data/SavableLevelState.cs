/*
 * Plain serializable snapshot of an in-progress level, stored as JSON by SavableLevelStateData.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
    /// <summary>
    /// JsonUtility serializes only the public fields of this [Serializable] class and matches them
    /// by name, so renaming a field loses its value in existing saves.
    /// </summary>
    [Serializable]
    public class SavableLevelState
    {
        public GameMode GameMode;
        public Difficulty Difficulty;
        public int Level;
        public long Score;
        public float Interval;
        /// <summary>
        /// Each element records one block's coordinate, type, durabilities and enabled flag.
        /// </summary>
        public List<SavableBlockInfo> Blocks;
        public int GridSpaceTraveled;
        public Vector2Int Dimensions;
        public int DeathHeight;
        public int StarCount;
        public bool IsPostRound;
        public int BombAmount;
        public int ContinuesSpent;
        public long PreviousHighScore;
        public int InstantDropCount;
        public bool IsLevelContinue;
    }

    [Serializable]
    public class SavableBlockInfo
    {
        public Vector2Int Coordinate;
        public BlockType Type;
        public int Durability;
        public int StartDurability;
        public bool Enabled;
    }
}
