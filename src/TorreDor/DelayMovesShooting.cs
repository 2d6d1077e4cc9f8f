/*
 * Holds a moves delta used to delay shooting.
 */
using UnityEngine;

namespace TorreDor {

	public class DelayMovesShooting : Hex4Component {

		public int deltaMoves {get; set;}

    }

}
