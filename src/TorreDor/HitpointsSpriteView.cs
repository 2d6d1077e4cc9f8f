/*
 * Sets the sprite to the list entry indexed by the new hitpoints after the event's delay; returns
 * zero for every event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
    [RequireComponent(typeof(SpriteRenderer))]
    public class HitpointsSpriteView : ComponentEventReceiverBase {
        /// <summary>
        /// Indexed directly by hitpoints: sprites[0] shows at 0 hitpoints, sprites[2] at 2.
        /// </summary>
        public List<Sprite> sprites = new List<Sprite>();

        SpriteRenderer _spriteRenderer;

        void Awake() {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public override float OnEvent(ItemEvents.Event itemEvent) {
            if (itemEvent.id == ItemEventId.HitpointsChanged) {
                int hitpoints = (int) itemEvent.options["hitpoints"];
                // Values outside 0 to Count minus 1 are ignored, e.g. hitpoints 5 with three
                // sprites keeps the current sprite.
                if (hitpoints >= 0 && hitpoints < sprites.Count) {
                    StartCoroutine(SetSpriteDelayed(hitpoints, itemEvent.delay));
                }
            }

            return 0f;
        }

        IEnumerator SetSpriteDelayed(int spriteIndex, float delay) {
            yield return new WaitForSeconds(delay);
            _spriteRenderer.sprite = sprites[spriteIndex];
        }
    }
}
