/*
 * Plain data holder for one leaderboard row, with no behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    public class LeaderboardEntryData
    {
        public Sprite Avatar;
        public string Name;
        public int Score;
        public int Rank;
    }
}
