/*
 * Holds a hitpoints amount for an item.
 */
namespace TorreDor {
	
	public class Hitpoints : Hex4Component {
		public int amount { get; set; }
    }
}
