/*
 * Marks an item for scoring, with an amount defaulting to 1.
 */
using UnityEngine;

namespace TorreDor {

	public class ToBeScored : Hex4Component {
		public int amount {get; set; }

		public ToBeScored () {
			amount = 1;
		}
    }

}
