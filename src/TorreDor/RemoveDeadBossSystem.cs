/*
 * Turns each entity flagged DeadBoss, which the boss and treasure box clean-ups in
 * ResolveBossDamageSystem set, into an empty item on the Items layer. It stores the entity at its
 * own board index and then clears DeadBoss so this happens once.
 */
using Entitas;

namespace TorreDor
{
    internal class RemoveDeadBossSystem : Hex4System
    {

        [Inject]
        public IItemFactory factory { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IEntityCache entityCache { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.DeadBoss };
        }

        protected override void Process(Entity item)
        {
            var index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;

            // The same entity is reset by the factory and then placed back, so the board slot
            // holds this entity as an empty item.
            factory.InitEmptyItem(item, index, LayerId.Items);
            board.SetItemAt(LayerId.Items, item, index, false);
            item.RemoveComponent(CId.DeadBoss);
        }
    }
}
