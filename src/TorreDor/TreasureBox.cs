/*
 * Holds the id of a treasure box.
 */
namespace TorreDor {
	public class TreasureBox : Hex4Component {
		public int boxID { get; set; }
    }

}
