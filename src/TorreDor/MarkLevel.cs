/*
 * Holds an integer mark level for an item.
 */
namespace TorreDor
{
    public class MarkLevel : Hex4Component
    {
        public int level;
    }
}
