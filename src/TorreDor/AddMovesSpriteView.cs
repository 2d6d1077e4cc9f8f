/*
 * Swaps this object's sprite when an AddMoves item event arrives. The sprite is picked from the
 * inspector list by the index the event carries, and the change is applied after the event's
 * delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TorreDor {

    [RequireComponent(typeof(SpriteRenderer))]
    public class AddMovesSpriteView : ComponentEventReceiverBase {

        public List<Sprite> sprites = new List<Sprite> ();

        SpriteRenderer _spriteRenderer;

        void Awake() {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public override float OnEvent (ItemEvents.Event itemEvent) {
            if (itemEvent.id == ItemEventId.AddMoves) {
                // The "addmoves" option is read as a sprite index. Values outside the list are
                // ignored and leave the sprite unchanged.
                int spriteIndex = (int)itemEvent.options["addmoves"];
                if (spriteIndex>=0 && spriteIndex<sprites.Count)
                    StartCoroutine(SetSpriteDelayed(spriteIndex, itemEvent.delay));
            }
            // Returns no extra wait, because the sprite change runs in its own coroutine.
            return 0f;
        }

        IEnumerator SetSpriteDelayed(int spriteIndex, float delay) {
            yield return new WaitForSeconds(delay);
            _spriteRenderer.sprite = sprites[spriteIndex];
        }

    }

}
