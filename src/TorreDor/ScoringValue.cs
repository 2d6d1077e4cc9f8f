/*
 * Score amount, with a flag and a value for resetting it.
 */
namespace TorreDor {

	public class ScoringValue : Hex4Component {
		public int amount { get; set; }
		public bool needResetAmount;
		public int resetAmount { get; set; }
	}

}
