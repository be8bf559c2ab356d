/*
 * Pools GameObject instances per prefab so they are reused instead of created and destroyed. Idle
 * instances wait in a queue keyed by their prefab. Spawn takes one, places and activates it, and
 * records which prefab it came from; Recycle uses that record to put it back in the right queue.
 * Start prewarms the pools listed in the inspector, and a prefab spawned with no pool or an empty
 * queue gets three more instances on demand.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Helpers.Pool
{
    [System.Serializable]
    public class PoolableObject
    {
        public string Name;
        public GameObject ItemPrefab;
        public int PoolSize;

        public PoolableObject()
        {
        }

        public PoolableObject(string name, GameObject itemPrefab, int poolSize)
        {
            Name = name;
            ItemPrefab = itemPrefab;
            PoolSize = poolSize;
        }
    }

    public class CreaPoolManager : MonoBehaviour, IPoolManager
    {
        private const int DefaultPoolSize = 3;
        /// <summary>
        /// Idle, deactivated instances per prefab, parented under this manager.
        /// </summary>
        private readonly Dictionary<GameObject, Queue<GameObject>> _awailableGameObjectsDict =
            new Dictionary<GameObject, Queue<GameObject>>();

        /// <summary>
        /// Maps each instance currently handed out to the prefab it was spawned from.
        /// </summary>
        private readonly Dictionary<GameObject, GameObject> _busyGameObjectsDict =
            new Dictionary<GameObject, GameObject>();

        public List<PoolableObject> PoolableObjects;

        private void Start()
        {
            foreach (var item in PoolableObjects) CreatePool(item.ItemPrefab, item.PoolSize);
        }

        private void CreatePool(GameObject prefab, int poolSize)
        {
            if (!_awailableGameObjectsDict.ContainsKey(prefab))
                _awailableGameObjectsDict.Add(prefab, new Queue<GameObject>());

            // New instances are deactivated before being queued so idle ones stay hidden; calling
            // this again for the same prefab adds to the existing queue.
            for (var i = 0; i < poolSize; i++)
            {
                var instanceObject = Instantiate(prefab, transform);
                instanceObject.SetActive(false);
                _awailableGameObjectsDict[prefab].Enqueue(instanceObject);
            }
        }

        public GameObject Spawn(GameObject prefab)
        {
            return Spawn(prefab, null, Vector3.zero, prefab.transform.rotation, prefab.transform.localScale);
        }

        public GameObject Spawn(GameObject prefab, Transform parent)
        {
            return Spawn(prefab, parent, Vector3.zero, prefab.transform.rotation, prefab.transform.localScale);
        }

        public GameObject Spawn(GameObject prefab, Vector3 position)
        {
            return Spawn(prefab, null, position, prefab.transform.rotation, prefab.transform.localScale);
        }

        public GameObject Spawn(GameObject prefab, Vector3 position, Vector3 scale)
        {
            return Spawn(prefab, null, position, prefab.transform.rotation, scale);
        }

        public GameObject Spawn(GameObject prefab, Transform parent, Vector3 position)
        {
            return Spawn(prefab, parent, position, prefab.transform.rotation, prefab.transform.localScale);
        }

        public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            return Spawn(prefab, null, position, rotation, prefab.transform.localScale);
        }

        public void Recycle(GameObject obj)
        {
            if (obj == null) return;

            obj.transform.SetParent(transform);
            obj.SetActive(false);
            // Objects not handed out by this pool are still reparented and deactivated but are not
            // queued.
            if (_busyGameObjectsDict.ContainsKey(obj))
            {
                var prefab = _busyGameObjectsDict[obj];
                if (_busyGameObjectsDict.Remove(obj)) _awailableGameObjectsDict[prefab].Enqueue(obj);
            }
        }

        public GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation,
            Vector3 scale)
        {
            // Both checks top up by DefaultPoolSize, so Dequeue always has an item; a prefab
            // prewarmed with 2 and spawned three times grows to 5 instances on the third call.
            if (!_awailableGameObjectsDict.ContainsKey(prefab)) CreatePool(prefab, DefaultPoolSize);
            if (_awailableGameObjectsDict[prefab].Count == 0) CreatePool(prefab, DefaultPoolSize);

            var spawnedObject = _awailableGameObjectsDict[prefab].Dequeue();
            var t = spawnedObject.transform;
            // worldPositionStays is false and the values are set as local, so they are relative to
            // parent; with a null parent the object sits at the scene root and they act as world
            // values.
            t.SetParent(parent, false);
            t.localPosition = position;
            t.localRotation = rotation;
            t.localScale = scale;
            spawnedObject.SetActive(true);
            _busyGameObjectsDict.Add(spawnedObject, prefab);
            return spawnedObject;
        }
    }
}
