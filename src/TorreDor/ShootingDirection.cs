/*
 * Holds the integer direction an item shoots in.
 */
namespace TorreDor {

	public class ShootingDirection : Hex4Component {

		public int direction {get; set; }
    }

}
