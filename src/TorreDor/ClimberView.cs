/*
 * Animates a climber piece that has one child object per colour, each with its own legacy
 * Animation clips. UpdateColor picks the child by colour index. Climb plays a direction clip and
 * returns to idle after 1.4 s. The dissolve-type events turn on the smoke and play "delete" after
 * the event delay, and Initial resets transforms and smoke before idling. Every clip is played on
 * the active child chosen by SetSkin, so events that arrive before a colour is set play nothing.
 * Each case returns how long the caller should wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
    public class ClimberView : ComponentEventReceiverBase {

        private const string DISSOLVE_ANIMATION = "Dissolve";
        private const string IDLE_ANIMATION = "Idle";
        private const string APPEAR_ANIMATION = "Spawn";

        public GameObject[] climbers;
        public GameObject[] dissolveSmoke;

        private readonly Vector3 SKELETON_NULL_POSITION = new Vector3(0f, -0.14f, 0f);

        public float spawnAnimationLength = 0.5f;

        /// <summary>
        /// Order matters here. The colour index from events indexes this array, and the same
        /// position in climbers must hold the model of that colour.
        /// </summary>
        private string[] _skinNames = new string[] {
            "Climber_LightBlue",
            "Climber_Pink",
            "Climber_Yellow",
            "Climber_Red",
            "Climber_Blue",
            "Climber_Green"
        };

        /// <summary>
        /// Climb handles only these three directions. Any other value is not a key, and the
        /// dictionary lookup throws.
        /// </summary>
        private Dictionary<int, string> _animationForDirection = new Dictionary<int, string> {
            { BoardNeighbors.NORTH, "up" },
            { BoardNeighbors.NORTH_WEST, "left" },
            { BoardNeighbors.NORTH_EAST, "right" }
        };

        GameObject currentClimber;

        void Awake () {}

        void SetSkin (string color) {
			currentClimber = null;
            int skinIndex = 0;
            while(skinIndex < _skinNames.Length) {
                if (_skinNames[skinIndex].Equals(color))
                    break;
                ++skinIndex;
            }
            // An unknown name falls back to the first skin.
            if (skinIndex >= _skinNames.Length) {
                skinIndex = 0;
            }

            for (int i = 0; i < climbers.Length; i++) {
                if (skinIndex == i) {
                    climbers[i].SetActive (true);
					currentClimber = climbers [skinIndex];
                } else {
                    climbers[i].SetActive (false);
                }
            }
        }

        Sprite GetSprite (string color, string name) {
			// The resource path joins the colour and the name; for example, "Climber_Red" and
			// "idle" become "Climber_Red_idle".
			return calmefen.ResourcesEx.LoadResourcesOrLocal(color+"_"+name, typeof(Sprite)) as Sprite;
		}

		public override float OnEvent (ItemEvents.Event itemEvent) {
			float delay = 0f;
			switch (itemEvent.id) {
				case ItemEventId.Initial:
					transform.localPosition = Vector3.zero;
                    transform.localScale = Vector3.one;
                    for (int i = 0; i < dissolveSmoke.Length; ++i) {
                        dissolveSmoke[i].SetActive(false);
                    }

                    // Includes inactive children, so every colour's model is reset, not just the
                    // current one.
                    var animations = GetComponentsInChildren<Animation>(true);
                    for (int i = 0; animations != null && i < animations.Length; i++) {
                        animations[i].transform.localPosition = Vector3.zero;
                        animations[i].transform.localScale = Vector3.one;
                        animations[i].transform.localRotation = Quaternion.identity;
                    }

                    PlayAnimation (IDLE_ANIMATION, true);
                    delay = 0f;
                    break;
				case ItemEventId.UpdateColor:
					int index = (int)itemEvent.options["color"];

                    if (index >= 0 && index < _skinNames.Length) {
                        SetSkin(_skinNames[index]);
                        SetTmpSprite(_skinNames[index]);
                    }
					break;
				case ItemEventId.Climb:
                    int direction = (int)itemEvent.options["direction"];
                    string anim = _animationForDirection[direction];

                    PlayAnimation(anim, false);
                    // The return to idle is scheduled only while the object is active, since a
                    // coroutine cannot start on an inactive object.
                    if (base.gameObject.activeInHierarchy) {
                        StartCoroutine(DelayPlayIdle(1.4f));
                    }
                    // Climb returns the event's own delay as the wait.
                    delay = itemEvent.delay;
					break;
			    case ItemEventId.Dissolve:
                case ItemEventId.Bullet_Dissolve:
                case ItemEventId.Pipe_Out:
					// Invoke calls DelayedDissolve by name after the event delay, while the smoke
					// appears at once.
					Invoke ("DelayedDissolve", itemEvent.delay);
			        for (int i = 0; i < dissolveSmoke.Length; ++i) {
			            dissolveSmoke[i].SetActive(true);
			        }
                    delay = 1f;
					break;
                case ItemEventId.Appear:
                case ItemEventId.Pipe_In:
                    PlayAnimation(IDLE_ANIMATION, true);
                    delay = 1f;
                    break;
                default:
                    break;
			}

			return delay;
		}

        void PlayAnimation (string anistr, bool loop) {
			if (currentClimber != null) {
				Animation animation = currentClimber.GetComponent<Animation> ();
				animation [anistr].speed = 1;
				// Restarting from time 0 replays the clip even if it is already playing. wrapMode
				// is set on the whole component before Play.
				animation [anistr].time = 0;
				if (loop) {
					animation.wrapMode = WrapMode.Loop;
				} else {
					animation.wrapMode = WrapMode.Once;
				}
				animation.Play (anistr);
			}

        }

        IEnumerator DelayPlayIdle (float delay) {
            yield return new WaitForSeconds (delay);
            PlayAnimation (IDLE_ANIMATION, true);
        }

        void DelayedDissolve () {
			PlayAnimation ("delete", false);
        }

        void SetTmpSprite (string name) {
        }

    }

}
