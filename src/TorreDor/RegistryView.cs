/*
 * Base of the board item views that draw their layers with sprites looked up by name. spriteRegistry
 * is the scene's SpriteRegistry; where the scene has none (no art), a blank one is made on first
 * use, which falls back to loading each sprite by name. CreateFromResources makes a new instance
 * of a resource (hot-update copy first), such as a layer prefab.
 */
using UnityEngine;

namespace TorreDor
{
    public class RegistryView : MonoBehaviour
    {
        private static SpriteRegistry _spriteRegistry;

        public static SpriteRegistry spriteRegistry
        {
            get
            {
                if (_spriteRegistry == null)
                {
                    _spriteRegistry = FindObjectOfType<SpriteRegistry>();
                }
                if (_spriteRegistry == null)
                {
                    _spriteRegistry = new GameObject("SpriteRegistry").AddComponent<SpriteRegistry>();
                }
                return _spriteRegistry;
            }
        }

        public T CreateFromResources<T>(string path) where T : Object
        {
            T asset = calmefen.ResourcesEx.LoadResourcesOrLocal<T>(path);
            return asset == null ? null : Instantiate(asset);
        }
    }
}
