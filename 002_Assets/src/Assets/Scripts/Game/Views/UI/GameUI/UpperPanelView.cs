/*
 * Moves this panel's bottom anchor to the viewport height of a point a set number of blocks above
 * the level grid, whenever the base class calls Refresh.
 */
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Display;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class UpperPanelView : CameraDependentRefresher
    {
        private RectTransform RectTransform => (RectTransform) transform;

        public int CustomBlockHeight;

        private LevelManager _levelManager;

        [Inject]
        public void Initialize(LevelManager levelManager)
        {
            _levelManager = levelManager;
        }
        
        protected override void Refresh()
        {
            var point = _levelManager.Grid.transform.position;
            // Adds CustomBlockHeight blocks, or the grid's rounded y when it is 0, times element
            // height; e.g. grid at y 0, 8 blocks of 1 unit gives y 8.
            point.y += (CustomBlockHeight == 0 ? Mathf.Round(point.y) : CustomBlockHeight) * _levelManager.Grid.SizePerElement.y;
            var viewPoint = Camera.WorldToViewportPoint(point);

            var finalPos = RectTransform.anchorMin;
            finalPos.y = viewPoint.y;
            RectTransform.anchorMin = finalPos;
            // Also zeroes the left offset, so the bottom-left corner sits exactly on its anchor.
            RectTransform.offsetMin = Vector2.zero;
        }
    }
}
