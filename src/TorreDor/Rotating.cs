/*
 * Rotation direction and whether the item is currently rotating.
 */
namespace TorreDor {

	class Rotating : Hex4Component {
		public int direction;
		public bool isRotating;
	}

}
