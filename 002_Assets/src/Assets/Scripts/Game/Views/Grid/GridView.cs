/*
 * Resizes the grid background when a level is initialized. It scales the background and tiles its
 * texture to the grid width by twice that width: for width 10 both become 10 by 20, whatever the
 * grid's real height.
 */
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.Grid
{
	public class GridView : MonoBehaviour
	{
	    private LevelManager _levelManager;

	    private Material _material;

		private void Start()
		{
			// Reading .material gives this renderer its own material instance, so the tiling
			// change affects only this object.
			_material = GetComponentInChildren<Renderer>().material;
		}
		
	    [Inject]
	    public void Initialize(LevelManager levelManager)
	    {
	        _levelManager = levelManager;
		    _levelManager.OnLevelInitilized += OnLevelInitialized;
	    }

	    private void OnLevelInitialized()
	    {
			Vector2Int dimensions = _levelManager.Grid.Dimensions;
			dimensions.y = dimensions.x * 2;
			Vector3 currentScale = transform.localScale;
		    transform.localScale = new Vector3(_levelManager.Grid.Dimensions.x, dimensions.y, currentScale.z);
		    _material.mainTextureScale = new Vector2(_levelManager.Grid.Dimensions.x, dimensions.y);
	    }
    }
}
