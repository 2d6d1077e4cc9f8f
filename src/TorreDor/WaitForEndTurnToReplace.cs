/*
 * Cell index to replace at the end of the turn; it is -1 until set.
 */
namespace TorreDor {
	public class WaitForEndTurnToReplace : Hex4Component {
		public int replaceIndex { get; set; }

		public WaitForEndTurnToReplace() {
			replaceIndex = -1;
        }
	}

}
