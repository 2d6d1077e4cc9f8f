/*
 * Registers the view of a newly created item and prepares it for placement. For each entity with a
 * view and an AddItemView marker, it dispatches the view component with a name suffix built from
 * the board index. It then drops the marker, so the entity is handled once, and requests a
 * screen-position update. Element bottles also get an initialization event sent straight to their
 * view.
 */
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
            BoardPosition boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
            // Entities without a BoardPosition fall back to index 0, so the suffix becomes "_0";
            // an item at index 12 gets "_12".
            int boardIndex = 0;
            if (boardPosition != null)
            {
                boardIndex = boardPosition.index;
            }
            ViewComponent viewComponent = item.GetComponent<ViewComponent>(CId.ViewComponent);
            IItemView view = viewComponent.view;
            addViewComponent.Dispatch(viewComponent, "_" + boardIndex);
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
