/*
 * Base command for boosts that turn the activated cell's item into a special. Execute checks the
 * cell, calls AddSpecial, marks the companion activated and enters the handle-items phase.
 * Subclasses override InitSpecial to choose the special, or AddSpecial to act elsewhere on the
 * board.
 */
using Entitas;
namespace TorreDor
{
    public class BoostPlaceSpecialCompanion : BoostActivateCompanion
    {
        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

        public override void Execute()
        {
            if (CanPlaceSpecial(activatedIndex))
            {
                AddSpecial(activatedIndex);
                
                ActivatedCompanion();
                EnterHandleItemsPhase();
            }
        }

        protected virtual bool CanPlaceSpecial(int index)
        {
            // Any SwapBlocking entity at the cell vetoes placement; otherwise at least one entity
            // must carry ItemColor without Climbing or NoChangeColor.
            var items = board.GetItemsAt(index);
            bool blocking = false;
            bool canPlaceSpecial = false;
            foreach (var item in items)
            {
                blocking |= item.HasComponent(CId.SwapBlocking);

                canPlaceSpecial |= item.HasComponent(CId.ItemColor) 
                    && !item.HasComponent(CId.Climbing) 
                        && !item.HasComponent(CId.NoChangeColor);
            }

            return !blocking && canPlaceSpecial;
        }

        protected virtual void AddSpecial(int index)
        {
            var item = board.GetItemAt(LayerId.Items, index);
            // The existing entity is reinitialized in place and then stored back at the same
            // index.
            InitSpecial(item, index);
            board.SetItemAt(LayerId.Items, item, index, false);
        }

        protected virtual void InitSpecial(Entity item, int index)
        {
            itemFactory.InitNormalGem(item, index, ColorId.Color1);
        }
    }
}
