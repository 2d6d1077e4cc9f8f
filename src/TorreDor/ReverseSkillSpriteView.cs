/*
 * Switches a sprite to match the current step of a reverse skill, after the event's delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ReverseSkillSpriteView : ComponentEventReceiverBase
    {
        public List<Sprite> sprites = new List<Sprite>();
        private SpriteRenderer _spriteRenderer;

        void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void OnEnable()
        {
            // Awake runs before OnEnable, so the renderer is already cached here; each enable
            // resets to the first sprite.
            _spriteRenderer.sprite = sprites[0];
        }

        public override float OnEvent(ItemEvents.Event itemEvent)
        {

            if (itemEvent.id == ItemEventId.ReverseSkill)
            {
                var item = itemEvent.options["reverse_skill"] as SpawnItemByChangeType;
                // The step wraps around the number of spawn ids: stepCount 5 with 3 ids gives
                // sprite 2, so sprites needs at least as many entries as spawnItemIDs.
                int step = item.stepCount % item.spawnItemIDs.Count;

                StartCoroutine(SetSpriteDelayed(step, itemEvent.delay));
            }
            return 0;
            
        }

        IEnumerator SetSpriteDelayed(int spriteIndex, float delay)
        {
            yield return new WaitForSeconds(delay);

            _spriteRenderer.sprite = sprites[spriteIndex];
        }
    }
}
