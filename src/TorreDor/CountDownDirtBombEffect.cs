/*
 * Shows a dirt bomb's remaining count. When a CountDown item event carries a "count_down" option,
 * that number is written into the attached TextMeshPro label.
 */

namespace TorreDor{
	public class CountDownDirtBombEffect : ComponentEventReceiverBase {

		public TMPro.TextMeshPro textMesh;

		public override float OnEvent(ItemEvents.Event itemEvent) {
			float duration = 0.0f;
			if (itemEvent.id == ItemEventId.CountDown && itemEvent.options.ContainsKey("count_down")) {
				var count = (int)itemEvent.options["count_down"];
				this.textMesh.text = count.ToString();
			}
		

			// Always returns zero, so whatever awaits this receiver does not wait on the label
			// update.
			return duration;
		}  
	}
}
