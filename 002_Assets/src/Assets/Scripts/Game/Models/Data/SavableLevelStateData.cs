/*
 * Loads, saves and deletes a single level snapshot, kept as JSON under one ObscuredPrefs key.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
    public class SavableLevelStateData
    {
        public SavableLevelState SavableLevelState { get; private set; }

        public const string LastLevelStatePrefName = "LastLevelState"; 

        public SavableLevelStateData()
        {
            // Read only once, at construction; a missing or empty string yields a fresh default
            // state instead of being parsed.
            var savedString = ObscuredPrefs.GetString(LastLevelStatePrefName);
            SavableLevelState = !string.IsNullOrEmpty(savedString)
                ? JsonUtility.FromJson<SavableLevelState>(savedString)
                : new SavableLevelState();
        }

        /// <summary>
        /// If returns false, you can not load this state
        /// </summary>
        public bool SaveExists => ObscuredPrefs.HasKey(LastLevelStatePrefName);

        /// <summary>
        /// Save current state
        /// </summary>
        public void Save()
        {
            // Writes whatever SavableLevelState currently holds, replacing any earlier save.
            ObscuredPrefs.SetString(LastLevelStatePrefName, JsonUtility.ToJson(SavableLevelState));
        }

        public void Delete()
        {
            // Removes only the key: the in-memory SavableLevelState keeps its values while
            // SaveExists turns false.
            ObscuredPrefs.DeleteKey(LastLevelStatePrefName);
        }
    }
}
