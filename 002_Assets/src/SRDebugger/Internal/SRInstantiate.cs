using UnityEngine;
using Object = UnityEngine.Object;

namespace SRDebugger.Internal
{
    /// <summary>
    /// Object instantiation shorthand for GUI usage.
    /// </summary>
    public static class SRInstantiate
    {
        // ReSharper disable once RedundantNameQualifier
        public static T Instantiate<T>(T prefab) where T : UnityEngine.Component
        {
            // Returns the component on the new clone, not the GameObject.
            return Object.Instantiate<T>(prefab);
        }

        // ReSharper disable once RedundantNameQualifier
        public static GameObject Instantiate(GameObject prefab)
        {
            return Object.Instantiate(prefab);
        }

        public static T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation) where T : UnityEngine.Component
        {
            // Places the clone at the given world position and rotation.
            return Object.Instantiate(prefab, position, rotation);
        }
    }
}
