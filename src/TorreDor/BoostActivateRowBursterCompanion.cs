/*
 * Clears a horizontal band of rows around the activated item. When the activated cell allows it,
 * DissolveRows dispatches a collateral hit on every affected cell and collects their indices.
 * Those indices then feed the delayed animation and the boss hit. The companion item gets a
 * RowBurst event before the companion is marked activated and the handle-items phase begins.
 */
using System;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public class BoostActivateRowBursterCompanion : BoostActivateCompanion
    {

        [Inject]
        public HitCollateralSignal hitCollateral { get; set; }

        [Inject]
        public IAnimationHelper animationHelper { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public HitBossSignal hitBoss { get; set; }

        public override void Execute()
        {
            // Requires no SwapBlocking entity at the cell and at least one entity with ItemColor
            // that is neither Climbing nor NoChangeColor.
            if (CanPutBurster(activatedIndex))
            {
                var companion = board.GetItemAt(LayerId.Items, activatedIndex);
                var x = board.GetGridX(activatedIndex);
                var y = board.GetGridY(activatedIndex);

                List<int> affectedIndices = new List<int>();

                DissolveRows(x, y, affectedIndices);

                var itemEvents = companion.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var eventData = new ItemEvents.Event { id = ItemEventId.RowBurst };
                itemEvents.events.Add(eventData);

                animationHelper.AddDelayedAnimation(activatedIndex, affectedIndices, settings.bulletAnimationDelay, 0.35f);

                hitBoss.Dispatch(affectedIndices, affectedIndices.Count, true);
                ActivatedCompanion();
                EnterHandleItemsPhase();
            }
        }

        private void DissolveRows(int x, int y, List<int> affectedIndices, bool onlyEverySecond = false)
        {
            // Full rows cover y and y±i for i below half_range, and the outer rows are only partly
            // hit. Example: rowBursterNum 4 gives half_range 2, full rows y-1 to y+1, and one
            // partial row at y+2 for an even column or y-2 for an odd one. rowBursterNum 5 gives
            // the same full rows plus partial rows at both y+2 and y-2.
            var half_range = settings.rowBursterNum / 2;
            DissolveRow(x, y, affectedIndices);


            if (settings.rowBursterNum % 2 == 0)
            {
                for (int i = 1; i < half_range; ++i)
                {
                    DissolveRow(x, y + i, affectedIndices);
                    DissolveRow(x, y - i, affectedIndices);
                }
            
                DissolveRow(x, x % 2 == 1 ? y - half_range : y + half_range, affectedIndices, true);
            }
            else
            {
                for (int i = 1; i < half_range; ++i)
                {
                    DissolveRow(x, y + i, affectedIndices);
                    DissolveRow(x, y - i, affectedIndices);
                }

                DissolveRow(x,y + half_range, affectedIndices, true);
                DissolveRow(x, y - half_range, affectedIndices, true);
            }
        }

        private void DissolveRow(int x, int y, List<int> affectedIndices, bool onlyEverySecond = false)
        {
            // Rows off the board are skipped without effect, which trims the band at the top and
            // bottom edges.
            if (x < 0 || x >= board.width || y < 0 || y >= board.height)
            {
                return;
            }

            for (int i = 0; i < board.width; ++i)
            {
                // A partial row hits only columns at an odd distance from x; for example, x 3 on
                // width 8 hits columns 0, 2, 4 and 6.
                if (!onlyEverySecond || Math.Abs(x - i)%2 == 1)
                {
                    var index = board.GetIndex(i, y);
                    affectedIndices.Add(index);
                    hitCollateral.Dispatch(index, false);
                }
            }
        }

        private bool CanPutBurster(int index)
        {
            var items = board.GetItemsAt(index);
            bool blocking = false;
            bool canPutBurster = false;
            foreach (var item in items)
            {
                blocking |= item.HasComponent(CId.SwapBlocking);

                canPutBurster |= item.HasComponent(CId.ItemColor) 
                    && !item.HasComponent(CId.Climbing) 
                        && !item.HasComponent(CId.NoChangeColor);
            }

            return !blocking && canPutBurster;
        }
    }
}
