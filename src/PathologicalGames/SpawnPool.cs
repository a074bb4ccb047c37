// Stand-in for PathologicalGames PoolManager's SpawnPool: a named pool (registered in PoolManager.Pools while it
// lives) that spawns instances of prefabs under itself, reusing despawned ones, and despawns them by
// deactivating them. New instances are made through InstanceHandler.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        /// <summary>
        /// _prefabOf maps each instance made here to its prefab. _despawned keeps the inactive
        /// instances of each prefab.
        /// </summary>
        readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<Transform, List<Transform>> _despawned = new Dictionary<Transform, List<Transform>>();

        void Awake()
        {
            // An object named "FxPool" gets poolName "Fx". Every "Pool" in the name is removed.
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "");
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, prefab.position, prefab.rotation);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Transform instance = null;
            if (_despawned.TryGetValue(prefab, out List<Transform> free))
            {
                // Instances destroyed elsewhere compare equal to null and are dropped before
                // reuse.
                free.RemoveAll(t => t == null);
                if (free.Count > 0)
                {
                    // The most recently despawned instance is reused first.
                    instance = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                    instance.position = pos;
                    instance.rotation = rot;
                }
            }
            if (instance == null)
            {
                instance = InstanceHandler.InstantiatePrefab(prefab.gameObject, pos, rot).transform;
                // Only new instances are recorded; reused ones are already mapped.
                _prefabOf[instance] = prefab;
            }
            // Keeps the world position passed in when reparenting.
            instance.SetParent(transform, true);
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            // Instances from elsewhere are logged and left active.
            if (!_prefabOf.TryGetValue(instance, out Transform prefab))
            {
                Debug.LogError(poolName + ": " + instance.name + " was not spawned by this pool");
                return;
            }
            instance.gameObject.SetActive(false);
            if (!_despawned.TryGetValue(prefab, out List<Transform> free)) _despawned[prefab] = free = new List<Transform>();
            // A second Despawn adds no duplicate, so one instance is never handed out twice.
            if (!free.Contains(instance)) free.Add(instance);
        }
    }
}
