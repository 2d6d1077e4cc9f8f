/*
 * Swaps the items in the two cells the player selected by moving each to the other's cell over the
 * configured swap duration; both items are read before either move is dispatched, so each move
 * carries the cell's original occupant, and the use is always charged.
 */
namespace TorreDor
{
    public class AcceptItemSwapBoost : AcceptBoost
    {
        [Inject] public IBoard board { get; set; }
        [Inject] public ISettings settings { get; set; }
        [Inject] public MoveItemToSignal moveItemTo { get; set; }

        protected override BoostType boostType { get{ return BoostType.ItemSwap; } }

        protected override bool ProcessBoost()
        {
            SwapItems(boost.GetSelectionAt(0), boost.GetSelectionAt(1));
            return true;
        }

        private void SwapItems(int originIndex, int targetIndex)
        {
            var originItem = board.GetItemAt(LayerId.Items, originIndex);
            var targetItem = board.GetItemAt(LayerId.Items, targetIndex);
            var duration = settings.swapItemBoostMoveDuration;

            moveItemTo.Dispatch(originItem, targetIndex, duration, false);
            moveItemTo.Dispatch(targetItem, originIndex, duration, false);
        }
    }
}
