/*
 * Plays a snake effect along a move path. On activation it starts one coroutine per path step,
 * which spawns a body segment at that step's time and later dissolves it; the initial event clears
 * leftover segments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace  TorreDor {
	class SnakeView : ComponentEventReceiverBase {
		public SnakeBodyView snakeBodyPrefab;


		public override float OnEvent(ItemEvents.Event itemEvent) {
			switch(itemEvent.id) {

				case( ItemEventId.Activated ): {
						List<MoveStep> path = (List<MoveStep>)itemEvent.options["path"];
						// All segments dissolve together 0.1 seconds after the last step; with
						// step times 0, 0.2 and 0.4, each dissolves at 0.5.
						float dissolveDelay = path[path.Count - 1].targetTime + 0.1f;
						
						for(int i = 0; i < path.Count; i++) {
							// Every segment except the last draws a beam pointing in the next
							// step's direction.
							bool hasBeam = i < path.Count - 1;
							int beamDirection = hasBeam ? path[i + 1].direction : 0;

							StartCoroutine(SpawnSnakeBody(path[i].targetPosition, hasBeam, beamDirection, path[i].targetTime, dissolveDelay));
						}
						break;
					}

				case( ItemEventId.Initial ):
					NGUITools.DestroyChildren(transform);
					break;
			}
			
			return 0;
		}

		IEnumerator SpawnSnakeBody(Vector2 position, bool hasBeam, int beamDirection, float targetTime, float dissolveDelay) {
			yield return new WaitForSeconds(targetTime);

			GameObject go = Object.Instantiate(snakeBodyPrefab.gameObject);
			go.transform.parent = transform;
			go.transform.localPosition = (Vector3)position - transform.localPosition; // hack: ignore local transform of view due to async position update bug

			SnakeBodyView bodyPartView = go.GetComponent<SnakeBodyView>();
			bodyPartView.Init(hasBeam, beamDirection);

			// Waits only the remaining time, so every segment dissolves at the shared moment; the
			// 0.2 segment waits 0.3 more.
			yield return new WaitForSeconds(dissolveDelay - targetTime);
			
			bodyPartView.Dissolve();
		}
	}
}
