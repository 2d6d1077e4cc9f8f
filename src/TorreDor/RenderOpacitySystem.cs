/*
 * Turns an UpdateOpacity request into an Update item event that carries the target alpha as
 * "value" and the tween time as "duration", for RenderItemEventsSystem to pass to the view. The
 * request is removed even when the view is null, so it is not retried once a view exists.
 */
using Entitas;

namespace TorreDor
{
  public class RenderOpacitySystem : Hex4System
  {
    protected override int[] GetTypeIds()
    {
      return new[] { CId.ViewComponent, CId.Opacity, CId.UpdateOpacity };
    }

    protected override void Process(Entity item)
    {
      var opacity = item.GetComponent<Opacity>(CId.Opacity);
      var viewComp = item.GetComponent<ViewComponent>(CId.ViewComponent).view;

      if (viewComp != null) {
        var events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
        var ev = new ItemEvents.Event { id = ItemEventId.Update };
        ev.options["value"] = opacity.alpha;
        ev.options["duration"] = opacity.tweenTime;
        events.events.Add(ev);
      }

      item.RemoveComponent(CId.UpdateOpacity);
    }
  }
}
