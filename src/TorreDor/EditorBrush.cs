/*
 * The level editor HUD's preview of the selected brush. Setting spriteId shows that board sprite,
 * taken from the sprite registry, on the SpriteRenderer of the same object.
 */
using UnityEngine;

namespace TorreDor
{
    public class EditorBrush : MonoBehaviour
    {
        private string _spriteId;

        public string spriteId
        {
            get
            {
                return _spriteId;
            }
            set
            {
                _spriteId = value;
                var spriteRenderer = GetComponent<SpriteRenderer>();
                if (spriteRenderer != null && RegistryView.spriteRegistry != null)
                {
                    spriteRenderer.sprite = string.IsNullOrEmpty(value) ? null : RegistryView.spriteRegistry.GetSprite(value);
                }
            }
        }
    }
}
