using System.Collections.Generic;
using UnityEngine;
using Entitas;

namespace TorreDor
{
    public class AddItemViewSystem : Hex4System
    {
        [Inject]
        public AddViewComponentSignal addViewComponent { get; set; }

        protected override int[] GetTypeIds()
        {
            return new int[2] { CId.ViewComponent, CId.AddItemView };
        }

        protected override void Process(Entity item)
        {
            BoardPosition component = item.GetComponent<BoardPosition>(CId.BoardPosition);
            int num = 0;
            if (component != null)
            {
                num = component.index;
            }
            ViewComponent component2 = item.GetComponent<ViewComponent>(CId.ViewComponent);
            IItemView view = component2.view;
            addViewComponent.Dispatch(component2, "_" + num);
            item.RemoveComponent(CId.AddItemView);
            item.EnsureComponent(CId.UpdateScreenPosition);
            if (item.HasComponent(CId.ElementBottle))
            {
                Dictionary<string, object> options = new Dictionary<string, object>
                {
                    {
                        "element_bottle",
                        item.GetComponent<ElementBottleComponent>(CId.ElementBottle)
                    }
                };
                ItemEvents.Event e = new ItemEvents.Event
                {
                    id = ItemEventId.ElementBottleInit,
                    options = options
                };
                ItemEvents itemEvents = new ItemEvents();
                itemEvents.events.Add(e);
                item.GetComponent<ViewComponent>(CId.ViewComponent).view.HandleItemEvents(itemEvents.events);
            }
        }
    }
}
