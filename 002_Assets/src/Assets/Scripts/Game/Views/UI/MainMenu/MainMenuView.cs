/*
 * Zenject calls Initialize with the game data and badge sprites, which shows the badge at once;
 * calling RefreshBadge later redraws it after the badge changes.
 */
using Assets.Scripts.Game.Models.Data;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    /// <summary>
    /// Root of the main menu screen; shows the player's current badge.
    /// </summary>
    public class MainMenuView : MonoBehaviour
    {
        [SerializeField]
        private Image _badgeImage;

        private GameData _gameData;
        private BadgeViewData _badgeViewData;

        [Inject]
        public void Initialize(GameData gameData, BadgeViewData badgeViewData)
        {
            _gameData = gameData;
            _badgeViewData = badgeViewData;

            RefreshBadge();
        }

        /// <summary>
        /// Needs Initialize to have run first, since both references are null before that.
        /// </summary>
        public void RefreshBadge()
        {
            // Reads _gameData.Badge on each call, so the current badge is shown.
            _badgeImage.sprite = _badgeViewData.GetBadgeSprite(_gameData.Badge);
        }
    }
}
