/*
 * Points to the entity that a sub view is handed over to.
 */
using Entitas;

namespace TorreDor {

	public class HandOverSubView : Hex4Component {
		public Entity handOverTarget;
	}
}
