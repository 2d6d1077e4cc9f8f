/*
 * Holds a board index used while an item is merging.
 */
namespace TorreDor {
	public class Merging : Hex4Component {
		public int index {get; set;}
	}
}
