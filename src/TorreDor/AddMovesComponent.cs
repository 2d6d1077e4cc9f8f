/*
 * Component carrying a moves count for an item.
 */
using UnityEngine;

namespace TorreDor {
	public class AddMovesComponent: Hex4Component {
		public int moves;
	}

}
