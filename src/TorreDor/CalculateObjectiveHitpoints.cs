/*
 * Sums the hitpoints of every item, on any layer at each board index, whose type appears in the
 * level's type winning conditions. The total goes into the injected ReturnValue for the dispatcher
 * to read, and an empty board gives 0.
 */
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
    public class CalculateObjectiveHitpoints : Command
    {
        [Inject]
        public ReturnValue<int> amount { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public ILevel level { get; set; }

        public override void Execute()
        {
            int numHitpoints = 0;
            for (int i = 0, iLen = board.allIndices.Count; i < iLen; i++)
            {
                int index = board.allIndices[i];
                var items = board.GetItemsAt(index);
                for (int j = 0, jLen = items.Count; j < jLen; j++)
                {
                    var item = items[j];
                    // Items missing either ItemType or Hitpoints are skipped, as are types the
                    // level does not list as objectives.
                    if (item.HasComponent(CId.ItemType) && item.HasComponent(CId.Hitpoints))
                    {
                        ItemType type = item.GetComponent<ItemType>(CId.ItemType);
                        Hitpoints hp = item.GetComponent<Hitpoints>(CId.Hitpoints);
                        if (level.typeWinningConditions.ContainsKey(type.id))
                        {
                            numHitpoints += hp.amount;
                        }
                    }
                }
            }
            amount.value = numHitpoints;
        }
    }
}
