/*
 * The pool of the game scene's item views and effects, keyed by prefab name. AddPrefab registers a
 * prefab; Spawn hands out an idle instance of it or makes a new one (null for a prefab never
 * registered, so the caller makes its own); Despawn puts an instance back, switched off under the
 * pool, now or after a delay, and destroys an instance the pool did not make. The idle instances
 * are the temporary part of the pool: ClearTmpPool destroys them when a board is cleared, while the
 * registered prefabs stay. The pool object is made on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class GamePool : MonoBehaviour
    {
        private static GamePool _instance;

        private readonly Dictionary<string, Transform> _prefabs = new Dictionary<string, Transform>();
        private readonly Dictionary<string, List<Transform>> _idle = new Dictionary<string, List<Transform>>();
        private readonly Dictionary<Transform, string> _spawned = new Dictionary<Transform, string>();

        public static GamePool instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<GamePool>();
                }
                if (_instance == null)
                {
                    _instance = new GameObject("GamePool").AddComponent<GamePool>();
                }
                return _instance;
            }
        }

        public bool HasPrefabPool(string prefabName)
        {
            return _prefabs.ContainsKey(prefabName);
        }

        public void AddPrefab(Transform prefab)
        {
            if (prefab != null && !_prefabs.ContainsKey(prefab.name))
            {
                _prefabs[prefab.name] = prefab;
            }
        }

        public Transform Spawn(Transform prefab)
        {
            return prefab != null && HasPrefabPool(prefab.name) ? Spawn(prefab.name) : null;
        }

        public Transform Spawn(string prefabName)
        {
            Transform prefab;
            if (!_prefabs.TryGetValue(prefabName, out prefab) || prefab == null)
            {
                return null;
            }
            Transform spawned = null;
            List<Transform> idle;
            if (_idle.TryGetValue(prefabName, out idle))
            {
                while (spawned == null && idle.Count > 0)
                {
                    spawned = idle[idle.Count - 1];
                    idle.RemoveAt(idle.Count - 1);
                }
            }
            if (spawned == null)
            {
                spawned = Instantiate(prefab.gameObject, transform, false).transform;
                spawned.name = prefab.name;
            }
            _spawned[spawned] = prefabName;
            spawned.gameObject.SetActive(true);
            return spawned;
        }

        public void Despawn(Transform spawned, float delay)
        {
            if (spawned == null)
            {
                return;
            }
            if (delay > 0f)
            {
                StartCoroutine(DespawnLater(spawned, delay));
                return;
            }
            string prefabName;
            if (!_spawned.TryGetValue(spawned, out prefabName))
            {
                Destroy(spawned.gameObject);
                return;
            }
            _spawned.Remove(spawned);
            List<Transform> idle;
            if (!_idle.TryGetValue(prefabName, out idle))
            {
                idle = new List<Transform>();
                _idle[prefabName] = idle;
            }
            spawned.gameObject.SetActive(false);
            spawned.SetParent(transform, false);
            idle.Add(spawned);
        }

        public void ClearTmpPool()
        {
            foreach (List<Transform> idle in _idle.Values)
            {
                foreach (Transform spawned in idle)
                {
                    if (spawned != null)
                    {
                        Destroy(spawned.gameObject);
                    }
                }
            }
            _idle.Clear();
        }

        private IEnumerator DespawnLater(Transform spawned, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (spawned != null && !IsIdle(spawned))
            {
                Despawn(spawned, 0f);
            }
        }

        private bool IsIdle(Transform spawned)
        {
            foreach (List<Transform> idle in _idle.Values)
            {
                if (idle.Contains(spawned))
                {
                    return true;
                }
            }
            return false;
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
