/*
 * Per-layer render data for a board item: depth, layer, culling layer, sprite and color.
 */
using Alsanor.Utils.Math;

namespace TorreDor {

	public class BoardItemLayer: Hex4Component {
		public int depth;
		public LayerId id;
		public int cullingLayer;
		public string spriteId;
		public Vector4<float> color;
		public bool useSpreteId;
	}
	
}
