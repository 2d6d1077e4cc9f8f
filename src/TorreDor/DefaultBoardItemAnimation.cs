/*
 * Drives a legacy Animation component from board-item events: accepted events either reset the
 * transform (Idle, Initial), triple playback speed (LastHurrah), or start a clip looked up by
 * event id after the event's delay. Each accepted event first cancels any pending delayed clip, so
 * a newer event supersedes an older one still waiting. The return value comes from a separate
 * duration table and does not depend on whether anything played; ids missing from that table
 * report zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
    [RequireComponent(typeof(Animation))]
    public class DefaultBoardItemAnimation : ComponentEventReceiverBase {
        /// <summary>
        /// Events outside this list trigger no animation but can still report a duration, e.g.
        /// Merge and Copy return 0.6 without playing anything.
        /// </summary>
        static readonly List<ItemEventId> acceptedEvents =
            new List<ItemEventId> {
                ItemEventId.Bounce, ItemEventId.Triggered, ItemEventId.Hint, ItemEventId.Dissolve, ItemEventId.Idle,
                ItemEventId.LastHurrah, ItemEventId.Remove, ItemEventId.Appear, ItemEventId.Throw,
                ItemEventId.SpiralIn, ItemEventId.SwapActive, ItemEventId.SwapPassive, ItemEventId.Hit,
                ItemEventId.Clamp, ItemEventId.Bullet_Dissolve, ItemEventId.Pipe_Out, ItemEventId.Pipe_In,
                ItemEventId.Switch_in, ItemEventId.Initial
            };

        /// <summary>
        /// Every accepted id except Idle, Initial and LastHurrah needs an entry here, because
        /// PlayAnimationDelayed indexes this table directly and a missing key throws
        /// KeyNotFoundException. Several ids share one clip.
        /// </summary>
        static readonly Dictionary<ItemEventId, string> eventAnimationMapping = new Dictionary<ItemEventId, string> {
            {ItemEventId.Bounce, "onGem_bounce"},
            {ItemEventId.Hint, "onGem_hint"},
            {ItemEventId.Triggered, "onGem_hint"},
            {ItemEventId.Dissolve, "onGem_dissolve"},
            {ItemEventId.Remove, "onGem_remove"},
            {ItemEventId.Appear, "onGem_appear"},
            {ItemEventId.Throw, "onGem_throw"},
            {ItemEventId.SpiralIn, "onGem_spiralIn"},
            {ItemEventId.SwapActive, "onGem_swap_active"},
            {ItemEventId.SwapPassive, "onGem_swap_passive"},
            {ItemEventId.Hit, "onGem_hit"},
            {ItemEventId.Clamp, "onGem_clamp"},
            {ItemEventId.Bullet_Dissolve, "onGem_dissolve"},
            {ItemEventId.Pipe_In, "onGem_pipe_in"},
            {ItemEventId.Pipe_Out, "onGem_pipe_out"},
            {ItemEventId.Switch_in, "onGem_pipe_in"}
        };

        /// <summary>
        /// Seconds reported to the caller; the event's delay is not added to these.
        /// </summary>
        static readonly Dictionary<ItemEventId, float> animationDuration = new Dictionary<ItemEventId, float> {
            {ItemEventId.Appear, .25f},
            {ItemEventId.Hit, 1.0f},
            {ItemEventId.Dissolve, .4f},
            {ItemEventId.Merge, .6f},
            {ItemEventId.Copy, .6f},
            {ItemEventId.Switch_in, .4f}
        };

        /// <summary>
        /// Speed applied to the next clip; it stays at 3 after LastHurrah until Idle or Initial
        /// sets it back to 1.
        /// </summary>
        private float _animationSpeed = 1f;

        public override float OnEvent(ItemEvents.Event itemEvent) {
            // ignore event if we do not have an animator
            if (GetComponent<Animation>() != null && acceptedEvents.Contains(itemEvent.id)) {
                // Stopping coroutines here means a clip scheduled by an earlier event with a
                // longer delay cannot start after this event's handling.
                StopAllCoroutines();
                if (itemEvent.id == ItemEventId.Idle || itemEvent.id == ItemEventId.Initial) {
                    Animation animation = GetComponent<Animation>();
                    if (animation != null) {
                        animation.Stop();
                    }

                    _animationSpeed = 1f;
                    // Puts the item back at its parent's origin, unrotated and at unit scale,
                    // after stopping any playing clip.
                    transform.localRotation = Quaternion.identity;
                    transform.localScale = Vector3.one;
                    transform.localPosition = Vector3.zero;
                }
                else if (itemEvent.id == ItemEventId.LastHurrah) {
                    GetComponent<Animation>().Stop();
                    transform.localScale = Vector3.one;
                    InitLastHurrah();
                }
                else {
                    StartCoroutine(PlayAnimationDelayed(itemEvent.id, itemEvent.delay));
                }
            }

            if (!animationDuration.ContainsKey(itemEvent.id))
                return 0f;
            return animationDuration[itemEvent.id];
        }

        private void InitLastHurrah() {
            _animationSpeed = 3f;
        }

        IEnumerator PlayAnimationDelayed(ItemEventId eventId, float delay = 0f) {
            string animationId = eventAnimationMapping[eventId];
            // The indexer gives null for a clip name the component lacks, so nothing plays and the
            // delay is not waited.
            if (GetComponent<Animation>()[animationId]) {
                yield return new WaitForSeconds(delay);

                GetComponent<Animation>()[animationId].speed = _animationSpeed;
                // PlayMode.StopAll stops every other clip on this component before this one
                // starts.
                GetComponent<Animation>().Play(animationId, PlayMode.StopAll);
            }
        }
    }
}
