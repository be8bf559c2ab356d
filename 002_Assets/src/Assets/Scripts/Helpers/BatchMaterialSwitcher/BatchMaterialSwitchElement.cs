/*
 * Applies a base material, or an override when one is set, to the sharedMaterial of the first
 * Renderer in its children, in play mode and the editor alike.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.BatchMaterialSwitcher
{
	[ExecuteInEditMode]
	public class BatchMaterialSwitchElement : MonoBehaviour
	{
		public int MaterialId;
		public int LastSetId { get; set; }

		private Renderer _renderer;
		private Renderer Renderer { get { return _renderer ?? (_renderer = GetComponentInChildren<Renderer>()); } }
		private Material _material;
		private Material _override;

		void Awake()
		{
			// Takes the renderer's current material as the base.
			SetMaterial(Renderer.sharedMaterial);
		}

		public void SetMaterial(Material material)
		{
			_material = material;
			RefreshMaterial();
		}

		public void SetOverrideMaterial(Material material)
		{
			_override = material;
			RefreshMaterial();
		}

		private void RefreshMaterial()
		{
			Renderer.sharedMaterial = _override != null ? _override : _material;
		}
	}
}
