/*
 * Converter data: type id, hitpoints, delay and the screen position of the change.
 */
using UnityEngine;

namespace TorreDor {
	public class ConverterType : Hex4Component {
		public string id;
		public int hitpoints;
		public float delay;
		public Vector2 changeScreenPos;
    }
}
