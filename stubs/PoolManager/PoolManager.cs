// Stands in for PoolManager (PathologicalGames): named spawn pools that reuse instances. Spawn hands out a despawned
// instance of the prefab if there is one, else instantiates the prefab through the engine; Despawn deactivates the
// instance and keeps it under the pool. A pool a scene would hold is made on first use, with no prefabs; a host
// registers prefabs in its prefabs dictionary (or by spawning a prefab Transform).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        /// <summary>
        /// An unknown or destroyed pool name makes a new empty pool here, where PoolManager's own
        /// indexer throws KeyNotFoundException instead.
        /// </summary>
        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(poolName, out pool) || pool == null)
                {
                    pool = Create(poolName);
                }
                return pool;
            }
        }

        public SpawnPool Create(string poolName)
        {
            SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
            pool.poolName = poolName;
            pools[poolName] = pool;
            return pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool current;
            if (pool.poolName != null && pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool))
            {
                pools.Remove(pool.poolName);
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;

        // The prefabs this pool spawns, by name.
        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

        readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();
        readonly Dictionary<string, List<Transform>> despawned = new Dictionary<string, List<Transform>>();
        readonly Dictionary<string, int> made = new Dictionary<string, int>();

        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, null);
        }

        public Transform Spawn(string prefabName, Transform parent)
        {
            if (!prefabs.ContainsKey(prefabName))
            {
                Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
                return null;
            }
            Transform instance = null;
            List<Transform> idle;
            if (despawned.TryGetValue(prefabName, out idle))
            {
                idle.RemoveAll(t => t == null);
                if (idle.Count > 0)
                {
                    instance = idle[0];
                    idle.RemoveAt(0);
                }
            }
            if (instance == null)
            {
                Transform prefab = prefabs[prefabName];
                int count;
                made.TryGetValue(prefabName, out count);
                made[prefabName] = ++count;
                instance = Instantiate(prefab.gameObject).transform;
                instance.name = prefab.name + count.ToString("000");
            }
            instance.SetParent(parent != null ? parent : transform, false);
            instance.gameObject.SetActive(true);
            spawned[instance] = prefabName;
            return instance;
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, null);
        }

        public Transform Spawn(Transform prefab, Transform parent)
        {
            if (!prefabs.ContainsKey(prefab.name))
            {
                prefabs[prefab.name] = prefab;
            }
            return Spawn(prefab.name, parent);
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && spawned.ContainsKey(instance);
        }

        public void Despawn(Transform instance)
        {
            string prefabName;
            if (instance == null || !spawned.TryGetValue(instance, out prefabName))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool");
                return;
            }
            spawned.Remove(instance);
            List<Transform> idle;
            if (!despawned.TryGetValue(prefabName, out idle))
            {
                idle = new List<Transform>();
                despawned[prefabName] = idle;
            }
            idle.Add(instance);
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
        }

        public void Despawn(Transform instance, float seconds)
        {
            if (seconds <= 0f)
            {
                Despawn(instance);
            }
            else
            {
                StartCoroutine(DespawnLater(instance, seconds));
            }
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (IsSpawned(instance))
            {
                Despawn(instance);
            }
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }
    }
}
