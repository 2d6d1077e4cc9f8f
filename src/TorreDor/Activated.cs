/*
 * Records where an activation came from and its color; defaults are index -1 and ColorId.None.
 */
namespace TorreDor {
	public class Activated : Hex4Component {
		public int fromIndex {get; set; }
        public ColorId color {get; set; }

        public Activated() {
            fromIndex = -1;
            color = ColorId.None;
        }
    }

}
