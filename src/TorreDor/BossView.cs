/*
 * Drives the boss Spine animation from item events: hits, defeat, and a stun that lasts a counted
 * number of Idle events. HitpointsChanged decides at once whether the boss dies. A coroutine then
 * plays the hit or defeat clip after the event delay and, 0.6 s after a hit, enters or extends the
 * stun. Idle events count the stun down and release it. stunned and stunnedTimes are static, so
 * every BossView shares them and any one resets them when it starts. Once dead, the view ignores
 * all events.
 */
using calmefen.Base;
using Spine.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TorreDor {
    public class BossView : ComponentEventReceiverBase {
        public SkeletonAnimation bossAnimation;

        bool _alive;
        public static bool stunned;
        public static int stunnedTimes;

        int _stunnedNum;

        /// <summary>
        /// Set on each Idle event and cleared by the first stun after it, so stunnedTimes rises at
        /// most once between Idle events.
        /// </summary>
        bool canCount;
        void Start() {
            _alive = true;
            stunned = false;
            stunnedTimes = 0;
            bossAnimation.state.SetAnimation(0, "Mouse_Idle", true);
        }

        public override float OnEvent(ItemEvents.Event itemEvent) {
            
            if (!_alive) {
                return 0f;
            }

            float delay = 0f;

            switch (itemEvent.id) {
                case ItemEventId.Idle:
                    if (stunned) {
                        // With 2 stun turns left, the next two Idle events lower the count to 0.
                        // The third Idle plays the stun-out clip and returns the boss to idle.
                        if (_stunnedNum > 0) {
                            _stunnedNum--;
                            stunned = true;
                        } else {
                            bossAnimation.state.AddAnimation(0, "Mouse_Stunned_out", false, 0f);
                            bossAnimation.state.AddAnimation(0, "Mouse_Idle", true, 0.5f);
                            stunned = false;
                        }
                    }
                    canCount = true;
                    break;
				case ItemEventId.HitpointsChanged:
					_alive = !IsKillingEvent(itemEvent);
					StartCoroutine(DelayEffect(itemEvent));
                    // A killing hit asks the caller to wait 5 s longer than the event delay,
                    // leaving time for the defeat clip.
                    delay = itemEvent.delay + (_alive ? 0f : 5f);
					break;
			}

			return delay;
		}

        bool IsStunningEvent(ItemEvents.Event itemEvent) {
            return ((bool)itemEvent.options["stunned"]);
        }

        int GetStunnedNum(ItemEvents.Event itemEvent) {
            if (itemEvent.options.ContainsKey("STUNNED_NUM")) {
                // Extra stun turns add to those still left: 1 left plus STUNNED_NUM 2 gives 3.
                // Without the key the count is unchanged.
                return (int)itemEvent.options["STUNNED_NUM"] + _stunnedNum;
            }
            return _stunnedNum;
        }

		bool IsKillingEvent(ItemEvents.Event itemEvent) {
			// Only the hit that takes hitpoints from above zero to zero or below counts as
			// killing.
			return ((int)itemEvent.options["hitpointsStart"] > 0) && !((int)itemEvent.options["hitpoints"] > 0);
		}

		IEnumerator DelayEffect(ItemEvents.Event itemEvent) {
			yield return new WaitForSeconds(itemEvent.delay);
			if (!_alive) {
				// die
				bossAnimation.state.SetAnimation(0, "Mouse_hit_defeat", false);
			} else {
				bossAnimation.state.SetAnimation(0, "Mouse_hitA", false);

				// hurt
				yield return new WaitForSeconds(0.6f);
                // A hit on a boss that is already stunned replays the stun-in clip and keeps it
                // stunned, even when the event itself is not stunning.
                if (stunned || IsStunningEvent(itemEvent)) {
                    bossAnimation.state.AddAnimation(0, "Mouse_Stunned_in", false, 0f);
                    bossAnimation.state.AddAnimation(0, "Mouse_Stunned", true, 0.5f);
                    stunned = true;
                    if (canCount) {
                        canCount = false;
                        stunnedTimes++;
                    }
                    _stunnedNum = GetStunnedNum(itemEvent);
                } else {
                    bossAnimation.state.AddAnimation(0, "Mouse_Idle", true, 0f);
                }
			}
		}

	}

}
