/*
 * Input kinds for a companion: tap or swap.
 */
namespace TorreDor
{
    public enum CompanionInputType
    {
        Tap = 0,
        Swap = 1,
    }
}
