/*
 * Component that places an entity on a board layer at a cell index.
 */
namespace TorreDor {
	/// <summary>
	/// this is only meant to be handled by the MapService. 
	/// so don't touch this.
	/// </summary>
	public class BoardPosition : Hex4Component {
		public LayerId layerId { get; set; }
		public int index { get; set; }

		/// <summary>
		/// Debug text showing the layer and the index.
		/// </summary>
		public override string ToString () {
			return string.Format ("[GridPosition: layerId={0}, index={1}]", layerId, index);
		}

	}

}
