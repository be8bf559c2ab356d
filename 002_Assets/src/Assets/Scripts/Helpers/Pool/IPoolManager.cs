/*
 * Object pool contract: the Spawn overloads each create a GameObject from a prefab, taking any mix
 * of parent, position, rotation and scale, and Recycle accepts a spawned object back.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.Pool
{
	public interface IPoolManager
	{
		GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, Vector3 scale);
		GameObject Spawn(GameObject prefab);
		GameObject Spawn(GameObject prefab, Transform parent);
		GameObject Spawn(GameObject prefab, Vector3 position);
		GameObject Spawn(GameObject prefab, Vector3 position, Vector3 scale);
		GameObject Spawn(GameObject prefab, Transform parent, Vector3 position);
		GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation);
		void Recycle(GameObject obj);
	}

}
