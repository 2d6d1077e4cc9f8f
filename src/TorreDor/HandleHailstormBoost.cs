/*
 * Accepts every cell, so any non-negative index toggles selection for this boost.
 */
namespace TorreDor
{
    public class HandleHailstormBoost : HandleBoost
    {

        protected override bool IsSelectable(int index)
        {
            return true;
        }
    }
}
