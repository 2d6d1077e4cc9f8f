/*
 * Drives a question-mark item's look from item events. Colour updates swap both sprites by index.
 * Dissolve-type and idle-type events cancel any pending delayed hint and fire an Animator trigger
 * at once. Hint fires its trigger after the event's delay through a coroutine.
 */
namespace TorreDor
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;


    public class QuestionView : ComponentEventReceiverBase
    {
        public SpriteRenderer questionRenderer;
        public SpriteRenderer topRenderer;
        public Sprite[] question_sprites;
        public Sprite[] top_sprites;
        public Animator animator;

        /// <summary>
        /// The same index selects from both arrays. The caller only checks it against
        /// question_sprites, so top_sprites must be at least as long.
        /// </summary>
        private void SetSkin(int color)
        {
            this.topRenderer.sprite = this.top_sprites[color];
            this.questionRenderer.sprite = this.question_sprites[color];
        }

        public override float OnEvent(ItemEvents.Event itemEvent)
        {
            float duration = 0f;

            switch (itemEvent.id)
            {
                case ItemEventId.UpdateColor:
                    // Unboxing cast: the option must hold a boxed int, or the cast throws.
                    int color = (int)itemEvent.options["color"];
                    if (color >= 0 && color < question_sprites.Length)
                    {
                        SetSkin(color);
                    }
                    break;
                case ItemEventId.Dissolve:
                case ItemEventId.Bullet_Dissolve:
                case ItemEventId.Pipe_Out:
                    // Cancels a Hint still waiting to fire, so it cannot overwrite the dissolve.
                    this.StopAllCoroutines();
                    // Reports one second so the caller can wait for the dissolve to finish.
                    duration = 1f;
                    this.PlayAnimation("Dissolve");
                    break;
                case ItemEventId.Idle:
                case ItemEventId.Pipe_In:
                case ItemEventId.Switch_in:
                    this.StopAllCoroutines();
                    this.PlayAnimation("Idle");
                    break;
                case ItemEventId.Hint:
                    // Unity cannot start coroutines on an inactive object, so a hint is skipped
                    // while the item is hidden.
                    if (this.gameObject.activeInHierarchy)
                    {
                        this.StopAllCoroutines();
                        StartCoroutine(DelayPlayAniamtion("Hint", itemEvent.delay));
                    }
                    break;

                default:
                    break;
            }

            return duration;
        }

        private IEnumerator DelayPlayAniamtion(string triggerName, float delay)
        {
            yield return new WaitForSeconds(delay);
            this.PlayAnimation(triggerName);
        }

        private void PlayAnimation(string triggerName)
        {
            // Clearing the trigger first keeps a pending, unconsumed trigger from stacking with
            // the new one.
            this.animator.ResetTrigger(triggerName);
            this.animator.SetTrigger(triggerName);
        }
    }
}
