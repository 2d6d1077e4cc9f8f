/*
 * Walks this object to a position on a Spider_Move event and then reparents it under the target
 * view. OnEvent returns 1 for every event, which is the length of the walk.
 */
using System.Collections;
using static TorreDor.ItemEvents;
using UnityEngine;

namespace TorreDor
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class SpiderView : ComponentEventReceiverBase
	{
		public override float OnEvent(Event itemEvent) 
		{
			float duration = 1;
			
			if (itemEvent.id == ItemEventId.Spider_Move)
			{
				try {
					// targetPosition is taken in the current parent's local space; if either cast
					// fails, no walk starts and the target view is logged.
					Vector2 targetPosition = (Vector2)itemEvent.options["targetPosition"];
					SpiderComponentView targetView = (SpiderComponentView)itemEvent.options["targetView"];
					StartCoroutine(MoveToRoutine(targetPosition, duration, targetView));
				}
				catch (System.Exception)
				{
					Debug.Log(itemEvent.options["targetView"].ToString());
				}
			}

			return duration;
		}
		
		private IEnumerator MoveToRoutine(Vector2 targetPositon, float duration, SpiderComponentView targetView)
		{
			Vector3 from = transform.localPosition;
			Vector3 to = targetPositon;
			float t = 0;
			while (t < duration)
			{
				t += Time.deltaTime;
				transform.localPosition = Vector3.Lerp(from, to, t / duration);
				yield return new WaitForEndOfFrame();
			}
			// Vector3.Lerp clamps t, so the last frame already reaches the target; after the
			// handover the spider sits at the target view's origin and follows that transform.
			transform.localPosition = to;
			if (targetView != null)
			{
				HandOverSpiderView(targetView);
			}
		}

		private void HandOverSpiderView(SpiderComponentView targetView)
		{
			transform.SetParent(targetView.transform);
			transform.localPosition = Vector3.zero;
			targetView = null;
		}
	}
}
