/*
 * Waits until the target entity named in HandOverSubView has a view. It then passes that view to
 * every pending Spider_Move event on the item through the "targetView" option. The HandOverView
 * component is removed only after this, so while the view is missing the item is simply checked
 * again later.
 */
using Entitas;
using strange.extensions.injector;

namespace TorreDor
{
    public class HandOverViewsSystem : Hex4System
    {
        [Inject]
        public ITimeTicker timeTicker { get; set; }
        [Inject]
        public AddViewComponentSignal addViewComponent { get; set; }
        protected override int[] GetTypeIds()
        {
            return new[] { CId.HandOverView };
        }

        protected override void Process(Entity item)
        {
            HandOverSubView handOverView = item.GetComponent<HandOverSubView>(CId.HandOverView);
            Entity targetItem = handOverView.handOverTarget;
            ViewComponent viewComponent = targetItem.GetComponent<ViewComponent>(CId.ViewComponent);
            IComponentView targetView = viewComponent.view;
            if (targetView != null)
            {
                ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                // Every Spider_Move event is updated, so several queued moves all receive the same
                // target view; other event ids are left untouched.
                for (int i = 0; i < itemEvents.events.Count; i++)
                {
                    ItemEvents.Event itemEvent = itemEvents.events[i];
                    if (itemEvent.id == ItemEventId.Spider_Move)
                    {
                        itemEvent.options["targetView"] = targetView;
                    }
                }
                item.RemoveComponent(CId.HandOverView);
            }
        }
    }
}
