/*
 * Unity color to use for an item's score.
 */
using UnityEngine;

namespace TorreDor {

    public class ScoreColor : Hex4Component {
		public Color color;
	}

}
