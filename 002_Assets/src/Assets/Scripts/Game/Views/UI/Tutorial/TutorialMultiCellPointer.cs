/*
 * Marks several grid cells at once by cloning a hidden template child and placing one clone on
 * each cell's location from the level grid. Initialize must run before Show or Hide, because it
 * supplies both the grid and the template.
 */
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;

namespace Assets.Scripts.Game.Views.UI.Tutorial
{
    public class TutorialMultiCellPointer : MonoBehaviour
    {
        private Renderer _pointerReferenceObject;
        private LevelManager _levelManager;

        public void Initialize(LevelManager levelManager)
        {
            _levelManager = levelManager;
            _pointerReferenceObject = transform.GetChild(0).GetComponent<Renderer>();
            _pointerReferenceObject.gameObject.SetActive(false);
        }

        public void Show(params Vector2Int[] cells)
        {
            ClearPointers();
            // With no cells, Show only clears the old markers.
            foreach (var c in cells)
            {
                var pointer = Instantiate(_pointerReferenceObject, transform);
                pointer.transform.position = _levelManager.Grid.GetIndexLocation(c, true);
                pointer.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            ClearPointers();
        }

        private void ClearPointers()
        {
			// Every child except the template is destroyed; Unity defers Destroy to the end of the
			// frame, so destroying while iterating the transform is allowed.
			foreach (Transform item in transform)
			{
				if (item != _pointerReferenceObject.transform)
				{
					Destroy(item.gameObject);
				}
			}
		}
    }
}
