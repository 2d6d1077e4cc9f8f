/*
 * Holds an integer round count for an item.
 */
namespace TorreDor {

	public class RoundCount : Hex4Component {
		public int roundCount;
	}

}
