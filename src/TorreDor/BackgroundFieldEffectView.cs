/*
 * Plays a two-door transition over a background that reflects the current hitpoints. On a
 * HitpointsChanged event with unchanged hitpoints, it swaps the background straight away and hides
 * the doors. Otherwise it tints both doors by the old hitpoint value and, after the event delay,
 * shows them and starts the frame animation. Update then steps the shared Frame counter through
 * Frames and hides the doors at the end; a Frame below zero means no animation is running. In the
 * editor, OnRenderObject calls Update so the animation also advances outside play mode.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor {
	[ExecuteInEditMode]
	public class BackgroundFieldEffectView : ComponentEventReceiverBase {

		public Sprite[] Frames;
		public SpriteRenderer LeftDoor;
		public SpriteRenderer RightDoor;

		public float Frame = -1;

		public Sprite[] targetFields;
		public Sprite[] targetFieldMasks;
		public SpriteRenderer backgroundRenderer;
		public SpriteRenderer backgroundMaskRenderer;

		Color32[] targetColors = {
			new Color32(252,255,205,255),
			new Color32(211,234,77,255),
			new Color32(27,167,66,255),
			new Color32(0,129,132,255),
			new Color32(0,73,90,255)
		};

		void Update () {
			if(Frame < 0)
				return;

			int frame = Mathf.FloorToInt(Frame);

			// Frame advances 42 frames per second. With 10 frames, indices 0 to 8 are shown over
			// about 0.21 s, and the doors hide when index 9 is reached.
			if(frame >= Frames.Length - 1) { // Last Frame
				Frame = -1;
				LeftDoor.gameObject.SetActive(false);
				RightDoor.gameObject.SetActive(false);
				return;
			}

			if(Frames[frame] != RightDoor.sprite) {
				RightDoor.sprite = LeftDoor.sprite = Frames[frame];
			}

			Frame += 42 * Time.deltaTime;
		}

		void OnRenderObject() {
			if(!Application.isPlaying) {
				this.Update();
			}
		}

		public override float OnEvent (ItemEvents.Event itemEvent) {
			if (itemEvent.id == ItemEventId.HitpointsChanged) {
				int oldHitpoints = (int)itemEvent.options["hitpointsStart"];
				int newHitpoints = (int)itemEvent.options["hitpoints"];

				if(oldHitpoints == newHitpoints){
					StartCoroutine (SetTargetField (newHitpoints));
					LeftDoor.gameObject.SetActive (false);
					RightDoor.gameObject.SetActive (false);
				}
				else {
					// Old hitpoints 1 to 5 pick the five colours, so 0 or anything above 5 falls
					// outside the array.
					LeftDoor.color = RightDoor.color = (Color)targetColors[oldHitpoints - 1];
					StartCoroutine(StartAnimationDelayed(newHitpoints, itemEvent.delay));	
				}
			}
			return 0f;
		}

		IEnumerator StartAnimationDelayed(int index, float delay) {
			yield return new WaitForSeconds(delay);

			LeftDoor.gameObject.SetActive(true);
			RightDoor.gameObject.SetActive(true);

			StartCoroutine (SetTargetField (index));

			RightDoor.sprite = LeftDoor.sprite = Frames[0];
			// A value just above zero restarts Update's playback from frame 0.
			Frame = 0.01f;
		}

		IEnumerator SetTargetField(int hitpoints) {
			// The background sprite and its mask change 0.1 s after the call. Both arrays are
			// indexed by hitpoints directly, so each needs an entry for every hitpoint value used.
			yield return new WaitForSeconds(0.1f);

			backgroundRenderer.sprite = targetFields[hitpoints];
			backgroundMaskRenderer.sprite = targetFieldMasks[hitpoints];
		}
	}
}
