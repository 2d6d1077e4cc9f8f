/*
 * Shows a stone bomb's remaining count. When a CountDown item event carries a "count_down" option,
 * that number is written into the attached TextMeshPro label.
 */

namespace TorreDor{
	public class CountDownStoneBombEffect : ComponentEventReceiverBase {

		public TMPro.TextMeshPro textMesh;
	
		public override float OnEvent(ItemEvents.Event itemEvent) {
			float duration = 0.0f;
			// Both checks are needed: other event ids, or a CountDown event without the option,
			// leave the label unchanged. The option value must unbox to int, or the cast throws.
			if (itemEvent.id == ItemEventId.CountDown && itemEvent.options.ContainsKey("count_down")) {
				var count = (int)itemEvent.options["count_down"];
				this.textMesh.text = count.ToString();
			}

			return duration;
		}  
	}
}
