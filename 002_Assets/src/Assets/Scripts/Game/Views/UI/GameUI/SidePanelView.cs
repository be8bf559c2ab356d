/*
 * Stretches this panel between two viewport points derived from the level grid, so it follows the
 * grid's right side. The points are recomputed whenever the CameraDependentRefresher base calls
 * Refresh.
 */
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Display;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class SidePanelView : CameraDependentRefresher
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
            // Grid position moved right by half the grid's width, which is columns times element
            // width.
            var pointMin = _levelManager.Grid.transform.position +
                           Vector3.right * _levelManager.Grid.SizePerElement.x * _levelManager.Grid.Dimensions.x * 0.5f;
            var pointMax = pointMin;
            // Top height in blocks is CustomBlockHeight, or the rounded y of that point when it is
            // 0, then scaled by element height; e.g. 10 blocks of 0.5 units gives y 5.
            pointMax.y = CustomBlockHeight == 0 ? Mathf.Round(pointMax.y) : CustomBlockHeight;
            pointMax.y *= _levelManager.Grid.SizePerElement.y;

            RectTransform.anchorMin = Camera.WorldToViewportPoint(pointMin);
            RectTransform.anchorMax = Camera.WorldToViewportPoint(pointMax);
            var offsetMin = RectTransform.offsetMin;
            var offsetMax = RectTransform.offsetMax;
            // Zeroes every offset except the right one, so the rect sits on its anchors apart from
            // the right inset set in the inspector.
            offsetMin.x = 0;
            offsetMin.y = 0;
            offsetMax.y = 0;
            RectTransform.offsetMin = offsetMin;
            RectTransform.offsetMax = offsetMax;
        }
    }
}
