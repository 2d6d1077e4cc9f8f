/*
 * Stores the color id of a board item; HitWheel counts the items that have one.
 */
namespace TorreDor {

    public class ItemColor : Hex4Component {
		public ColorId id { get; set; }
	}

}
