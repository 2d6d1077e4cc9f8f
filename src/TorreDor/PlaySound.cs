/*
 * Audio id to play for an item, with a delay.
 */
namespace TorreDor {

	public class PlaySound : Hex4Component {
		public AudioId audioId { get; set; }
		public float delay { get; set; }
	}

}
