/*
 * Names the spawn set an item uses.
 */
namespace TorreDor {
	public class SpawnSet : Hex4Component {
		public string spawnSetName;
    }

}
