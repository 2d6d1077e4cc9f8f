/*
 * On IceCream events, sets the sprite to the list entry at the event's icecream index after the
 * event's delay; returns zero for every event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
    [RequireComponent(typeof(SpriteRenderer))]
    public class IceCreamSpriteView : ComponentEventReceiverBase {
        public List<Sprite> sprites = new List<Sprite>();

        SpriteRenderer _spriteRenderer;

        void Awake() {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public override float OnEvent(ItemEvents.Event itemEvent) {
            if (itemEvent.id == ItemEventId.IceCream) {
                int spritenum = (int) itemEvent.options["icecream"];
                // Indices outside 0 to Count minus 1 are ignored, so an empty list never changes
                // the sprite.
                if (spritenum >= 0 && spritenum < sprites.Count) {
                    StartCoroutine(SetSpriteDelayed(spritenum, itemEvent.delay));
                }
            }

            return 0f;
        }

        /// <summary>
        /// Overlapping events each start their own coroutine; whichever wait ends last sets the
        /// final sprite.
        /// </summary>
        IEnumerator SetSpriteDelayed(int spriteIndex, float delay) {
            yield return new WaitForSeconds(delay);
            _spriteRenderer.sprite = sprites[spriteIndex];
        }
    }
}
