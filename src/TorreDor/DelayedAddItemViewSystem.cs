/*
 * Counts down DelayedAddItemView by the ticker delta. When the time runs out, it dispatches the
 * entity's view component, keyed by its creation index, and then drops the countdown so this
 * happens once. It then asks for a screen position update and a layer update when the item has a
 * BoardItemLayer. When the item has hit points, it also queues a HitpointsChanged event.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.injector;

namespace TorreDor
{
    public class DelayedAddItemViewSystem : Hex4System
    {
        [Inject]
        public ITimeTicker timeTicker { get; set; }
        [Inject]
        public AddViewComponentSignal addViewComponent { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.DelayedAddItemView };
        }

        protected override void Process(Entity item)
        {
            DelayedAddItemView delayedAddItemView = item.GetComponent<DelayedAddItemView>(CId.DelayedAddItemView);
            delayedAddItemView.timeLeft -= timeTicker.delta;
            // Using <= 0 lets a single large delta finish the countdown without landing exactly on
            // zero.
            if (delayedAddItemView.timeLeft <= 0)
            {
                ViewComponent viewComponent = item.GetComponent<ViewComponent>(CId.ViewComponent);
                addViewComponent.Dispatch(viewComponent, item.creationIndex.ToString());
                item.RemoveComponent(CId.DelayedAddItemView);
                item.EnsureComponent(CId.UpdateScreenPosition);
                if (item.HasComponent(CId.Hitpoints))
                {
                    int hitpoints = item.GetComponent<Hitpoints>(CId.Hitpoints).amount;
                    Dictionary<string, object> options = new Dictionary<string, object>();
                    options.Add("hitpoints", hitpoints);
                    // Giving a start of 0 makes the newly shown view go from zero up to the
                    // current hit points, for example 0 to 3.
                    options.Add("hitpointsStart", 0);
                    ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                    ItemEvents.Event itemEvent = new ItemEvents.Event() { id = ItemEventId.HitpointsChanged, options = options };
                    itemEvents.events.Add(itemEvent);
                }

                if (item.HasComponent(CId.BoardItemLayer))
                    item.EnsureComponent(CId.UpdateLayer);

            }
        }
    }
}
