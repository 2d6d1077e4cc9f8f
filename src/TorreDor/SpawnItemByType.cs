/*
 * Holds a single spawn item id.
 */
namespace TorreDor {
	//This is used to spawn the lock condition view directly on the board
	public class SpawnItemByType : Hex4Component {
		public string spawnItemID;
    }

}
