/*
 * Explosion parameters: radius, amount, and whether every layer is destroyed.
 */
namespace TorreDor {

    public class Exploding : Hex4Component {
		public int radius { get; set; }
		public int amount { get; set; }
		public bool destroyAllLayers { get; set; }
    }

}
