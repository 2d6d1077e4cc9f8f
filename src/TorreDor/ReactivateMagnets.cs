/*
 * Re-evaluates every magnet cover on the board. A magnet whose cell holds a colored item becomes
 * blocking and swap blocking and queues an Activated event. Otherwise PreventComponent is called
 * for both flags and a Deactivated event is queued.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class ReactivateMagnets : Command
    {
        // injects -------

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public IEntityCache repo { get; set; }

        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public ResetItemSignal resetItem { get; set;}
        
        // methods -------

        public override void Execute()
        {
            for (int index = 0; index < board.count; index++)
            {
                Entity covers = board.GetItemAt(LayerId.Covers, index);

                // Cells without a magnet in the covers layer are left untouched.
                if (covers.HasComponent(CId.Magnet))
                {
                    Entity item = board.GetItemAt(LayerId.Items, index);
                    // The events go on the cover entity, but each one gets its base delay from the
                    // item below it.
                    ItemEvents itemEvents = covers.EnsureComponent<ItemEvents>(CId.ItemEvents);
                    
                    if (item.HasComponent(CId.ItemColor))
                    {
                        covers.EnsureComponent(CId.SwapBlocking);
                        covers.EnsureComponent(CId.Blocking);
						
                        // An event is added on every pass, even when the magnet was already in
                        // this state.
                        ItemEvents.Event evt = new ItemEvents.Event { id = ItemEventId.Activated };
                        evt.AddBaseDelay(item);
                        itemEvents.events.Add(evt);
                    } else {
                    covers.PreventComponent(CId.SwapBlocking);
                    covers.PreventComponent(CId.Blocking);
					
                    ItemEvents.Event evt = new ItemEvents.Event { id = ItemEventId.Deactivated };
                        evt.AddBaseDelay(item);
                        itemEvents.events.Add(evt);
                    }
                }
            }
        }
    }
}
