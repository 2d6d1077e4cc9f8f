/*
 * Whether a pay tab is selected or unselected.
 */
namespace TorreDor
{
    public enum EPayCheckTabState
    {
        Selected = 0,
        Unselected = 1,
    }
}
