/*
 * Copies the entity's ScreenPosition to its view when UpdateScreenPosition is flagged, as
 * MoveSystem.UpdatePosition does, and then clears the flag. With no view the flag is still
 * cleared, so the position is applied only by a later update.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
  public class RenderPositionSystem : Hex4System
  {
    [Inject]
    public IBoard board { get; set; }

    protected override int[] GetTypeIds()
    {
      return new[] { CId.ViewComponent, CId.ScreenPosition, CId.UpdateScreenPosition };
    }

    protected override void Process(Entity item)
    {
      var scrPos = item.GetComponent<ScreenPosition>(CId.ScreenPosition);
      float x = scrPos.x;
      float y = scrPos.y;
      var viewComponent = item.GetComponent<ViewComponent>(CId.ViewComponent);
      if(viewComponent.view != null)
      {
        viewComponent.view.UpdatePosition(x, y);
      }

      item.RemoveComponent(CId.UpdateScreenPosition);
    }
  }
}
