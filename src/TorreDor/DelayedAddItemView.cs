/*
 * Remaining time before an item's view is added.
 */
namespace TorreDor {
	public class DelayedAddItemView: Hex4Component {
		public float timeLeft;
	}
}
