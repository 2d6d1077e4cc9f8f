/*
 * Element bottle state: type, original hit count and amount, with current hits starting at 0 and
 * inactive.
 */
namespace TorreDor {
	
	public class ElementBottleComponent : Hex4Component {
		public string type;
		public int originHits;
		public int amount;
		public bool active;
		public int currentHits;

        public ElementBottleComponent () {
			currentHits = 0;
			active = false;
		}
    }
}
