/*
 * Names the board's drawing layers, from Fields at 0 to ItemIcon at 5.
 */
namespace TorreDor
{
    public enum LayerId
    {
        Fields,
        Items,
        Covers,
        Tutorial,
        ItemsSwap,
        ItemIcon
    }
}
