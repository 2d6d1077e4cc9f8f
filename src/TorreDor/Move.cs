/*
 * Records a drag's origin and target indices and whether it has started; Reset zeroes all three.
 */
using strange.extensions.injector.api;

namespace TorreDor
{
	public class Move : ICurrentMove
	{
		public int origin { get; set; }
		public int target { get; set; }
		public bool dragStarted { get; set; }

		[PostConstruct]
		public void Reset()
		{
			origin = 0;
			target = 0;
			dragStarted = false;
		}
	}
}
