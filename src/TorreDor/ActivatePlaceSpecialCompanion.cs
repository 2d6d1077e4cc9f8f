/*
 * Turns the activated board cell into a special item when the cell qualifies. The current item is
 * removed and scored through a signal, then the entity found at that cell afterwards is
 * re-initialised by InitSpecial and written back to the board. Subclasses change the result by
 * overriding AddSpecial or InitSpecial; the base version makes a Color1 normal gem. The companion
 * is marked activated only after a successful placement.
 */
using Entitas;
using System.Collections.Generic;

namespace TorreDor 
{

	public class ActivatePlaceSpecialCompanion : ActivateCompanion
	{
		[Inject] public IItemFactory itemFactory { get; set; }
		[Inject] public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

		public override void Execute()
		{
			// If the cell is rejected nothing happens: the companion is not marked activated and
			// the phase does not change.
			if (CanPlaceSpecial(activatedIndex))
            {
                AddSpecial(activatedIndex);
                ActivatedCompanion();
                EnterHandleItemsPhase();
            }
		}

        private bool CanPlaceSpecial(int index)
        {
            // special not allowed on items with swapblocker constraint
            // special only allowed on items with color or type
            IList<Entity> items = board.GetItemsAt(index);

            bool swapBlocking = false;
            bool colored = false;
            foreach (Entity item in items)
            {
                swapBlocking |= item.HasComponent(CId.SwapBlocking);
                colored |= item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Climbing);
            }

            return !swapBlocking && colored;
        }

		protected virtual void AddSpecial(int index)
		{
			Entity item = board.GetItemAt(LayerId.Items, index);
			removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options { removeView = true, spawnItem = false });

			Entity newEntity = board.GetItemAt(LayerId.Items, index);
			InitSpecial(newEntity, index);//初始化新增强物体，数据为saveData
			board.SetItemAt(LayerId.Items, newEntity, index, false);//更新boardview
		}

		protected virtual void InitSpecial(Entity item, int index)
		{
			itemFactory.InitNormalGem(item, index, ColorId.Color1);
		}
	}
}
