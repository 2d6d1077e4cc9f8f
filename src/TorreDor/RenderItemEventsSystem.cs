/*
 * Hands an item's queued events to its view, which returns the total delay of the resulting
 * animations. A positive total becomes the DelayFinishingPhase delay. The event queue is then
 * removed and ItemEventsBaseDelay is prevented. Items whose view is null return early and keep
 * their queued events.
 */
using Entitas;
using Alsanor.Utils;

namespace TorreDor
{
  public class RenderItemEventsSystem : Hex4System
  {
    protected override int[] GetTypeIds()
    {
      return new[] { CId.ViewComponent, CId.ItemEvents };
    }

    protected override void Process(Entity item)
    {
      var viewComp = item.GetComponent<ViewComponent>(CId.ViewComponent).view;
      if (viewComp == null) {
        return;
      }
      var itemEvents = item.GetComponent<ItemEvents> (CId.ItemEvents);
      float totalDelay = 0;

      totalDelay = viewComp.HandleItemEvents(itemEvents.events);
      if (totalDelay > 0f)
      {
        // A total of zero or less leaves any existing DelayFinishingPhase as it is.
        item.EnsureComponent<Delay> (CId.DelayFinishingPhase).delay = totalDelay;   
      }

      item.RemoveComponent(CId.ItemEvents);
      item.PreventComponent(CId.ItemEventsBaseDelay);
    }
  }
}
