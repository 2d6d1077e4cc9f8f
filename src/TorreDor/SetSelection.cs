/*
 * Queues a Selected or Deselected event on the Fields-layer entity at the given index. Indices
 * outside 0 to board.count - 1, such as an origin of -1, are ignored.
 */
using Entitas;

namespace TorreDor {
    internal class SetSelection : strange.extensions.command.impl.Command
    {
        [Inject]public int index { get; set; }
        [Inject]public bool selected { get; set; }
        [Inject]public IBoard board { get; set; }

        public override void Execute()
        {
            if (this.index >= 0 && this.index < this.board.count) {
                Entity field = this.board.GetItemAt(LayerId.Fields, this.index);

                field
                    .EnsureComponent<ItemEvents> (CId.ItemEvents)
                    .events.Add (new ItemEvents.Event{
                    id = this.selected ? ItemEventId.Selected : ItemEventId.Deselected
                });
            }                       
        }
    }
}
