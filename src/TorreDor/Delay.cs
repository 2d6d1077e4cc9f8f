/*
 * Holds a float delay; ItemEvents reads it as an item's base event delay.
 */
namespace TorreDor {

	public class Delay: Hex4Component {
		private float _delay;

		public float delay {
			get { return _delay; }
			set { 
				_delay = value; 
				if (value > 1) {
					_delay = value;
				}
			}
		}
	}
}
