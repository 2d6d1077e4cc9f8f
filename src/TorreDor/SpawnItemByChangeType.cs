/*
 * Item ids to spawn, with a step count and an init flag.
 */
using System.Collections.Generic;

namespace TorreDor {
	
	public class SpawnItemByChangeType : Hex4Component {
		public List<string> spawnItemIDs;
		public int stepCount;
		public bool init;
    }

}
