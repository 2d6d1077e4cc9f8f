/*
 * Builds a name-to-sprite lookup from the SpriteRenderers under the registry and under every
 * SpriteContainer. Containers that start before the registry's Start are queued in a static list
 * and absorbed then; later ones are added at once. A lookup that misses falls back to loading from
 * a resource folder and keeps the result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class SpriteContainer : MonoBehaviour {
		void Start () {
			SpriteRegistry.AddSpriteContainer (this);
		}
	}
	public class SpriteRegistry : MonoBehaviour 
	{
		private static List<GameObject> _spriteContainers = new List<GameObject>();

		private static SpriteRegistry _spriteRegistry;

		private IDictionary<string, Sprite> _nameSpriteMap;

		public static void AddSpriteContainer(SpriteContainer spriteContainer)
		{
			if(_spriteRegistry == null)
			{
				_spriteContainers.Add(spriteContainer.gameObject);
			}
			else
			{
				_spriteRegistry.AddSprites(spriteContainer.gameObject);
			}
		}
		
		void Awake()
		{
			if(_spriteRegistry != null)
			{
				GameObject.Destroy(gameObject);
			}

			_nameSpriteMap = new Dictionary<string, Sprite>();
		}

		void Start()
		{
			AddSprites(gameObject);
			foreach(GameObject containerObjects in _spriteContainers)
			{
				AddSprites(containerObjects);
			}
			_spriteContainers.Clear();

			// Set last, so containers keep queueing until the queue above has been drained.
			_spriteRegistry = this;			
		}

		private void AddSprites(GameObject spriteContainer)
		{
			// Passing true includes inactive children; when names repeat, the first sprite found
			// is kept.
			SpriteRenderer[] spriteRenderers = spriteContainer.GetComponentsInChildren<SpriteRenderer>(true);
			foreach(SpriteRenderer spriteRenderer in spriteRenderers)
			{
				Sprite sprite = spriteRenderer.sprite;
				if(sprite != null && !_nameSpriteMap.ContainsKey(sprite.name))
				{
					_nameSpriteMap.Add(sprite.name, sprite);
				}
			}
		}

		public Sprite GetSprite(string spriteId)
		{
			Sprite result = null;
			bool success = _nameSpriteMap.TryGetValue(spriteId, out result);

			Log.Assert(success, "missing sprite in registry " + spriteId);
			if(!success)
			{
				// On a miss, loads from the Materials/event_huobi/ folder by id and stores the
				// result under that id, so later lookups find it in the map.
				var tmpSprite = calmefen.ResourcesEx.LoadResourcesOrLocal<Sprite>("Materials/event_huobi/"+spriteId);
                _nameSpriteMap.Add(spriteId, tmpSprite);
                _nameSpriteMap.TryGetValue(spriteId, out result);
            }
			return result;
		}
	}
}
