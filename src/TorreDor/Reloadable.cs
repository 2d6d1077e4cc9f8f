/*
 * Lists the component ids to reload for an item.
 */
namespace TorreDor {

	class Reloadable : Hex4Component {
		public int[] componentIdsToReload;
	}

}
