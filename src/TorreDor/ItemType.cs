/*
 * Stores the type id of a board item.
 */
namespace TorreDor {
	public class ItemType : Hex4Component {
		public ItemTypeId id { get; set; }
    }

}
