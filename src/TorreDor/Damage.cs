/*
 * Flags whether a damage hit destroys the item.
 */
namespace TorreDor {
    public class Damage : Hex4Component {
        public bool destroy;
    }

}
