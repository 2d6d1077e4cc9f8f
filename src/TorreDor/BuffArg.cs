/*
 * Holds a buff value and a skill flag, starting at 0 and false.
 */
namespace TorreDor {
	public class BuffArg : Hex4Component {
		public int buff;
		public bool isSkill;

		public BuffArg () {
			buff = 0;
			isSkill = false;
		}
	}

}
