/*
 * Holds a float scale for an item's score.
 */
namespace TorreDor {
	public class Score_Scale : Hex4Component {
		public float scale { get; set; }
    }
}
