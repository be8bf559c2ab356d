/*
 * Each frame, in the editor too, pushes Materials[MaterialId % length] to every child element
 * whose MaterialId differs from the last one applied.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.BatchMaterialSwitcher
{
	[ExecuteInEditMode]
    public class BatchMaterialSwitchManager : MonoBehaviour
    {
        public Material[] Materials;

        private BatchMaterialSwitchElement[] _elements;

		private void Start()
		{
		    Init();
		}

		private void Update()
		{
			foreach (var element in _elements)
			{
				if (element.LastSetId != element.MaterialId)
				{
					// Example: id 5 with three materials selects index 2.
					element.SetMaterial(Materials[element.MaterialId % Materials.Length]);
					element.LastSetId = element.MaterialId;
				}
			}
		}

		private void Init()
		{
			_elements = GetComponentsInChildren<BatchMaterialSwitchElement>();
		}
    }
}
