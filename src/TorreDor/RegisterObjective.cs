/*
 * Amount an item adds to objectives; HitWheel sets it to 1.
 */
namespace TorreDor {

	public class RegisterObjective : Hex4Component {
		public int amount;
	}

}
