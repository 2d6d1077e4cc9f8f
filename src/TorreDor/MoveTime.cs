/*
 * Holds a float delay and a float duration, both zero until they are set.
 */
namespace TorreDor
{
	public class MoveTime : IMoveTime
	{
		public float delay { get; set; }
		public float duration { get; set; }
	}
}
