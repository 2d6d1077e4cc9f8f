/*
 * Stores an integer direction for a dissolve bullet item.
 */
using UnityEngine;

namespace TorreDor {

	public class Bullet_Dissolve : Hex4Component {
		public int direction;
    }

}
