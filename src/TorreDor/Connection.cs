/*
 * Tags an item with a string connection id.
 */
namespace TorreDor {
	public class Connection : Hex4Component {
		public string id;
	}

}
