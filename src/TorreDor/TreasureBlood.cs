/*
 * Holds a count for a treasure blood item.
 */
namespace TorreDor {
	public class TreasureBlood : Hex4Component {
		public int count { get; set; }
    }

}
