/*
 * Carries a damage amount for a boss item.
 */
namespace TorreDor {
	public class BossDamage : Hex4Component {
		public int amount;
    }

}
