/*
 * Holds an integer connection value for a boss item.
 */
namespace TorreDor {
	public class BossComponent : Hex4Component {
		public int connection;
    }

}
