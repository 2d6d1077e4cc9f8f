/*
 * Holds a moves delta used to delay removal.
 */
using UnityEngine;

namespace TorreDor {

	public class DelayMovesToRemove : Hex4Component {

		public int deltaMoves {get; set;}

    }

}
