/*
 * Keeps the highest-priority overlay message. Set ignores any type below the current one, Reset
 * lowers the type to None but keeps the text, and PostReset also empties the text.
 */
using strange.extensions.injector.api;

namespace TorreDor
{
	public class OverlayText : IOverlayText
	{
		public HintMessageType type { get; private set; }
		public string text { get; private set; }

		public void Set(HintMessageType newType, string newText) {
			if(newType >= type) {
				type = newType;
				text = newText;
			}

		}

		[PostConstruct]
		public void PostReset() {
			type = HintMessageType.None;
			text = "";
		}

		public void Reset() {
			type = HintMessageType.None;
		}
	}
}
