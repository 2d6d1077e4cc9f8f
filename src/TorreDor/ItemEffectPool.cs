/*
 * Keeps a scene-persistent singleton pool of inactive effect objects, one list per prefab, matched
 * by prefab name. Start pre-instantiates each list. GetObjectForType hands out a pooled object, or
 * a fresh copy when allowed. PoolObject deactivates an object and puts it back under the pool in
 * the list whose prefab name matches, destroying it if none does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class ItemEffectPool : MonoBehaviour
	{
		/// <summary>
		/// Effects Prefabs
		/// </summary>
		public GameObject[] objectPrefabs;
		/// <summary>
		/// Parallel to objectPrefabs and built in Start, so PoolObject and GetObjectForType depend
		/// on Start having run.
		/// </summary>
		public List<GameObject>[] pooledObjects;
		/// <summary>
		/// for specific amount to generate
		/// </summary>
		public int[] amountToBuffer;
		public int defaultBufferAmount;

		private static ItemEffectPool _instance;
		public static ItemEffectPool instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<ItemEffectPool>();
					DontDestroyOnLoad(_instance.gameObject);
				}

				return _instance;
			}
		}

		void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
				DontDestroyOnLoad(this);
			}
			else if (this != _instance)
			{
				Destroy(gameObject);
			}
		}
			

		void Start()
		{
			pooledObjects = new List<GameObject>[objectPrefabs.Length];

			int index = 0;
			foreach (GameObject prefab in objectPrefabs)
			{
				pooledObjects[index] = new List<GameObject>();

				int bufferAmount;

				// Prefabs beyond amountToBuffer's length use defaultBufferAmount; for example,
				// three prefabs and a two-entry array give the third prefab the default.
				if (index < amountToBuffer.Length)
					bufferAmount = amountToBuffer[index];
				else
					bufferAmount = defaultBufferAmount;

				for (int n = 0; n < bufferAmount; n++)
				{
					GameObject newObj = Instantiate(prefab);
					// Copies are renamed to the prefab's name because PoolObject and
					// GetObjectForType find the list by name.
					newObj.name = prefab.name;
					PoolObject(newObj);
				}

				index++;
			}
		}

		public void PoolObject(GameObject obj)
		{
			for (int i = 0; i < objectPrefabs.Length; i++)
			{
				if (objectPrefabs[i].name == obj.name)
				{
					obj.SetActive(false);
					obj.transform.parent = transform;
					pooledObjects[i].Add(obj);
					return;
				}
			}

			Destroy(obj);
		}

		public GameObject GetObjectForType(string objectType, bool onlyPooled)
		{
			for (int i = 0; i < objectPrefabs.Length; i++)
			{
				if (objectPrefabs[i].name == objectType)
				{
					if (pooledObjects[i].Count > 0)
					{
						GameObject pooledObject = pooledObjects[i][0];
						pooledObjects[i].RemoveAt(0);
						pooledObject.transform.parent = null;
						pooledObject.SetActive(true);
						return pooledObject;
					}
					else if (!onlyPooled)
					{
						GameObject newObj = Instantiate(objectPrefabs[i]);
						newObj.name = objectPrefabs[i].name;
						return newObj;
					}
					break;
				}
			}

			return null;
		}
	}
}
