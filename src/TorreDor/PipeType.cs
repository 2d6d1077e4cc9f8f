/*
 * Pipe type and index, with from and to directions defaulting to -1.
 */
using UnityEngine;

namespace TorreDor {

	public class PipeType : Hex4Component {
		public int pipeType;
		public int index;

		public int fromDirection = -1;
		public int toDirection = -1;
    }

}
