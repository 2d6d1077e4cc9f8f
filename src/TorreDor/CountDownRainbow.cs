/*
 * Holds the color that a rainbow countdown item uses.
 */
namespace TorreDor {
    public class CountDownRainbow : Hex4Component {
        public ColorId color;
    }
}
