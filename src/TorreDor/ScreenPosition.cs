/*
 * Float screen coordinates of an item.
 */
namespace TorreDor {
	public class ScreenPosition : Hex4Component {
		public float x { get; set; }
		public float y { get; set; }
	}
}
