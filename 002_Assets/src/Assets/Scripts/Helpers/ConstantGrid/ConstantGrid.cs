/*
 * An empty component that also runs in edit mode.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.ConstantGrid
{
	[ExecuteInEditMode]
    public class ConstantGrid : MonoBehaviour
    {
    }
}
