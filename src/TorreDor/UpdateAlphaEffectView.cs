/*
 * Fades every SpriteRenderer under this object toward the alpha in an Update event over the given
 * time. Both "value" and "duration" must be boxed floats, because unboxing with (float) needs the
 * exact type.
 */
using System.Collections;
using static TorreDor.ItemEvents;
using UnityEngine;

namespace TorreDor
{
	public class UpdateAlphaEffectView : ComponentEventReceiverBase
	{
		public override float OnEvent(Event itemEvent) 
		{
			if (itemEvent.id == ItemEventId.Update && itemEvent.options.ContainsKey("value"))
			{
				object alpha = 0;
				object tweenTime = 0;
				itemEvent.options.TryGetValue("value", out alpha);
				itemEvent.options.TryGetValue("duration", out tweenTime);
				StartCoroutine(TweenAlpha((float)alpha, (float)tweenTime));
			}
			
			return 0; //the mask changes behaviour where neccessary instead of controlling it from the outside
		}

		private IEnumerator TweenAlpha(float alpha, float tweenTime)
		{
			SpriteRenderer[] spriteRenderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
			float time = 0;
			while (time <= tweenTime)
			{
				time += Time.deltaTime;
				foreach (SpriteRenderer sr in spriteRenderers)
				{
					Color color = sr.color;
					// Each step blends from the renderer's current alpha. On the last step time /
					// tweenTime is at least 1, so it lands exactly on the target, and a duration
					// of 0 sets the alpha in one step.
					color.a = Mathf.Lerp(color.a, alpha, time / tweenTime);
					sr.color = color;
				}
				yield return new WaitForFixedUpdate();
			}
		}
	}
}
