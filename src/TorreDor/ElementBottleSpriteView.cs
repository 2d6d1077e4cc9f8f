/*
 * Shows an element bottle with two Spine skeletons: one whose animation depends on the bottle's
 * type code and one that shows a count. Init, hit and pop events each read the bottle component
 * from the event options and call PlaySpineAnimation with a state and a count, which picks
 * animation names by a state prefix plus a suffix per type code. The hit handler also writes
 * currentHits back on that shared bottle component, setting it to zero once it reaches originHits
 * or when it is out of range. OnEvent returns zero for every event.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace TorreDor {
	public class ElementBottleSpriteView : ComponentEventReceiverBase {

		/// <summary>
		/// Skeleton whose animation is chosen by the bottle's type code.
		/// </summary>
		private SkeletonAnimation typeSpineAnim;
		/// <summary>
		/// Skeleton whose animation name is built by appending the count number.
		/// </summary>
		private SkeletonAnimation countSpineAnim;
		
		void Awake() {
			// Requires a hierarchy of first child, its first child, and under that children named
			// typeSpine and balloonSpine, each carrying a SkeletonAnimation.
			typeSpineAnim = transform.GetChild(0).GetChild(0).Find("typeSpine").GetComponent<SkeletonAnimation>();
			countSpineAnim = transform.GetChild(0).GetChild(0).Find("balloonSpine").GetComponent<SkeletonAnimation>();
		}

		public override float OnEvent(ItemEvents.Event itemEvent) {
			switch (itemEvent.id) {
				case ItemEventId.ElementBottleInit:
					ElementBottleComponent bottle = itemEvent.options["element_bottle"] as ElementBottleComponent;
					// The count is originHits minus currentHits, e.g. originHits 3 and currentHits
					// 1 give 2, so the count skeleton plays wait_count2 unless the bottle is
					// active.
					PlaySpineAnimation(bottle.type, bottle.originHits - bottle.currentHits, BottleEnum.Wait,bottle.active);
					break;
				case ItemEventId.ElementBottleHit:
					ElementBottleComponent bottle2 = itemEvent.options["element_bottle"] as ElementBottleComponent;
					// Only currentHits from 1 to originHits plays a charge; the count is one more
					// than at init, e.g. originHits 3 with currentHits 3 gives charge_count1 and
					// currentHits 1 gives charge_count3.
					if (bottle2.currentHits > 0 && bottle2.currentHits <= bottle2.originHits) {
						PlaySpineAnimation(bottle2.type, bottle2.originHits - bottle2.currentHits + 1, BottleEnum.Charge,false);
						if (bottle2.currentHits == bottle2.originHits) bottle2.currentHits = 0;//after charge, reset currentHits to 0
					} else
						bottle2.currentHits = 0;
					break;
				case ItemEventId.ElementBottlePop:
					ElementBottleComponent bottle3 = itemEvent.options["element_bottle"] as ElementBottleComponent;
					// Pop passes originHits as the count, so the count skeleton ends looping
					// wait_count followed by that number.
					PlaySpineAnimation(bottle3.type, bottle3.originHits, BottleEnum.Pop,false);
					break;
			}
			
			
			return 0f;
		}

		/// <summary>
		/// Every animation runs on track 0: SetAnimation replaces what is playing, AddAnimation
		/// queues behind it. A type code not listed in a switch leaves the type skeleton unchanged
		/// while the count skeleton still updates. The active flag matters only in the Wait state.
		/// </summary>
		public void PlaySpineAnimation(string type,int hit,BottleEnum state,bool active = false) {
			// Delay in seconds passed to AddAnimation before the queued wait animations follow the
			// pop animations.
			const float poptime = 0.6f;
			switch (state) {
				case BottleEnum.Wait:
					switch (type) {
						case "R":
							typeSpineAnim.state.SetAnimation(0, "wait_2nizi", false);
							break;
						case "B":
							typeSpineAnim.state.SetAnimation(0, "wait_2wakka", false);
							break;
						case "Z":
							typeSpineAnim.state.SetAnimation(0, "wait_3line", false);
							break;
						case ":":
							typeSpineAnim.state.SetAnimation(0, "wait_budou", false);
							break;
						case "!":
							typeSpineAnim.state.SetAnimation(0,"wait_ichigo",false);
							break;
						// These five type codes all share the koori animations, here and in the
						// Charge and Pop tables below.
						case "d":
						case "e":
						case "f":
						case "i":
						case "j":
							typeSpineAnim.state.SetAnimation(0,"wait_koori",false);
							break;
						case "s":
							typeSpineAnim.state.SetAnimation(0,"wait_line",false);
							break;
						case "r":
							typeSpineAnim.state.SetAnimation(0,"wait_nizi",false);
							break;
						case "|":
							typeSpineAnim.state.SetAnimation(0,"wait_orange",false);
							break;
						case "S":
							typeSpineAnim.state.SetAnimation(0,"wait_star",false);
							break;
						case "b":
							typeSpineAnim.state.SetAnimation(0,"wait_wakka",false);
							break;
						case "n":
							typeSpineAnim.state.SetAnimation(0, "wait_neko", false);
							break;
						case "p":
							typeSpineAnim.state.SetAnimation(0,"wait_pengin",false);
							break;
						case "h":
							typeSpineAnim.state.SetAnimation(0,"wait_shirokuma",false);
							break;
						case "t":
							typeSpineAnim.state.SetAnimation(0,"wait_tapioka",false);
							break;
						case "o":
							typeSpineAnim.state.SetAnimation(0,"wait_tokage",false);
							break;
						case "u":
							typeSpineAnim.state.SetAnimation(0,"wait_tonkatu",false);
							break;
						case "g":
							typeSpineAnim.state.SetAnimation(0,"wait_souziki",false);
							break;
					}

					// An active bottle plays pop_up once on the count skeleton instead of a
					// numbered wait; break leaves the Wait case without the count animation.
					if (active) {
						countSpineAnim.state.SetAnimation(0, "pop_up", false);
						break;
					}
					// Name is built by concatenation, e.g. hit 2 gives wait_count2; Spine's string
					// overload throws ArgumentException if the skeleton has no animation with that
					// name.
					countSpineAnim.state.SetAnimation(0, "wait_count"+hit, false);
					break;
				case BottleEnum.Charge:
					// Same type-code table as Wait, with the charge_ prefix.
					switch (type) {
						case "R":
							typeSpineAnim.state.SetAnimation(0, "charge_2nizi", false);
							break;
						case "B":
							typeSpineAnim.state.SetAnimation(0, "charge_2wakka", false);
							break;
						case "Z":
							typeSpineAnim.state.SetAnimation(0, "charge_3line", false);
							break;
						case ":":
							typeSpineAnim.state.SetAnimation(0, "charge_budou", false);
							break;
						case "!":
							typeSpineAnim.state.SetAnimation(0,"charge_ichigo",false);
							break;
						case "d":
						case "e":
						case "f":
						case "i":
						case "j":
							typeSpineAnim.state.SetAnimation(0,"charge_koori",false);
							break;
						case "s":
							typeSpineAnim.state.SetAnimation(0,"charge_line",false);
							break;
						case "r":
							typeSpineAnim.state.SetAnimation(0,"charge_nizi",false);
							break;
						case "|":
							typeSpineAnim.state.SetAnimation(0,"charge_orange",false);
							break;
						case "S":
							typeSpineAnim.state.SetAnimation(0,"charge_star",false);
							break;
						case "b":
							typeSpineAnim.state.SetAnimation(0,"charge_wakka",false);
							break;
						case "n":
							typeSpineAnim.state.SetAnimation(0, "charge_neko", false);
							break;
						case "p":
							typeSpineAnim.state.SetAnimation(0,"charge_pengin",false);
							break;
						case "h":
							typeSpineAnim.state.SetAnimation(0,"charge_shirokuma",false);
							break;
						case "t":
							typeSpineAnim.state.SetAnimation(0,"charge_tapioka",false);
							break;
						case "o":
							typeSpineAnim.state.SetAnimation(0,"charge_tokage",false);
							break;
						case "u":
							typeSpineAnim.state.SetAnimation(0,"charge_tonkatu",false);
							break;
						case "g":
							typeSpineAnim.state.SetAnimation(0,"charge_souziki",false);
							break;
					}
					
					// Always plays the numbered charge count, e.g. charge_count1; there is no
					// active branch here.
					countSpineAnim.state.SetAnimation(0,"charge_count"+hit,false);
					break;
				case BottleEnum.Pop:
					// Each type plays its pop_up_ animation and queues the matching wait_
					// animation 0.6 seconds later, so the type skeleton returns to its wait pose.
					switch (type) {
						case "R":
							typeSpineAnim.state.SetAnimation(0, "pop_up_2nizi", false);
							typeSpineAnim.state.AddAnimation(0, "wait_2nizi", false, poptime);
							break;
						case "B":
							typeSpineAnim.state.SetAnimation(0, "pop_up_2wakka", false);
							typeSpineAnim.state.AddAnimation(0, "wait_2wakka", false, poptime);
							break;
						case "Z":
							typeSpineAnim.state.SetAnimation(0, "pop_up_3line", false);
							typeSpineAnim.state.AddAnimation(0, "wait_3line", false, poptime);
							break;
						case ":":
							typeSpineAnim.state.SetAnimation(0, "pop_up_budou", false);
							typeSpineAnim.state.AddAnimation(0, "wait_budou", false, poptime);
							break;
						case "!":
							typeSpineAnim.state.SetAnimation(0,"pop_up_ichigo",false);
							typeSpineAnim.state.AddAnimation(0, "wait_ichigo", false,poptime);
							break;
						case "d":
						case "e":
						case "f":
						case "i":
						case "j":
							typeSpineAnim.state.SetAnimation(0,"pop_up_koori",false);
							typeSpineAnim.state.AddAnimation(0, "wait_koori", false,poptime);
							break;
						case "s":
							typeSpineAnim.state.SetAnimation(0,"pop_up_line",false);
							typeSpineAnim.state.AddAnimation(0, "wait_line", false,poptime);
							break;
						case "r":
							typeSpineAnim.state.SetAnimation(0,"pop_up_nizi",false);
							typeSpineAnim.state.AddAnimation(0, "wait_nizi", false,poptime);
							break;
						case "|":
							typeSpineAnim.state.SetAnimation(0,"pop_up_orange",false);
							typeSpineAnim.state.AddAnimation(0, "wait_orange", false,poptime);
							break;
						case "S":
							typeSpineAnim.state.SetAnimation(0,"pop_up_star",false);
							typeSpineAnim.state.AddAnimation(0, "wait_star", false,poptime);
							break;
						case "b":
							typeSpineAnim.state.SetAnimation(0,"pop_up_wakka",false);
							typeSpineAnim.state.AddAnimation(0, "wait_wakka", false,poptime);
							break;
						case "n":
							typeSpineAnim.state.SetAnimation(0, "pop_up_neko", false);
							typeSpineAnim.state.AddAnimation(0, "wait_neko", false,poptime);
							break;
						case "p":
							typeSpineAnim.state.SetAnimation(0,"pop_up_pengin",false);
							typeSpineAnim.state.AddAnimation(0, "wait_pengin", false,poptime);
							break;
						case "h":
							typeSpineAnim.state.SetAnimation(0,"pop_up_shirokuma",false);
							typeSpineAnim.state.AddAnimation(0, "wait_shirokuma", false,poptime);
							break;
						case "t":
							typeSpineAnim.state.SetAnimation(0,"pop_up_tapioka",false);
							typeSpineAnim.state.AddAnimation(0, "wait_tapioka", false,poptime);
							break;
						case "o":
							typeSpineAnim.state.SetAnimation(0,"pop_up_tokage",false);
							typeSpineAnim.state.AddAnimation(0, "wait_tokage", false,poptime);
							break;
						case "u":
							typeSpineAnim.state.SetAnimation(0,"pop_up_tonkatu",false);
							typeSpineAnim.state.AddAnimation(0, "wait_tonkatu", false,poptime);
							break;
						case "g":
							typeSpineAnim.state.SetAnimation(0,"pop_up_souziki",false);
							typeSpineAnim.state.AddAnimation(0, "wait_souziki", false,poptime);
							break;
					}
					// Unlike the other states, the count skeleton is not replaced: the looping
					// wait_count is queued behind whatever it is already playing.
					countSpineAnim.state.AddAnimation(0,"wait_count"+hit,true,poptime);
					break;
			}
		}
	}
}
