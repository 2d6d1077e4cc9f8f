/*
 * A layer renderer configured from outside: typeIds selects the entities, and cid names the
 * BoardItemLayer component whose depth, sprite, id text, culling layer and colour are sent to the
 * view's UpdateLayer.
 */
using Entitas;

namespace TorreDor
{
  public class RenderLayersSystem : Hex4System
  {
    public int cid { get; set; }
    public int[] typeIds { get; set; }

    protected override int[] GetTypeIds()
    {
      return typeIds;
    }

    protected override void Process(Entity item)
    {
      var compView = item.GetComponent<ViewComponent>(CId.ViewComponent).view;
      if (compView != null) {
        var boardItemLayer = item.GetComponent<BoardItemLayer>(cid);
        var spriteId = boardItemLayer.spriteId;
        compView.UpdateLayer(boardItemLayer.depth, spriteId, boardItemLayer.id.ToString(),
          boardItemLayer.cullingLayer, boardItemLayer.color);
        // A null spriteId is still sent to the view, and then the layer component is removed, so a
        // cleared layer is rendered once and not again.
        if (spriteId == null) {
          item.RemoveComponent(cid);
        }
      }

      // if there is no view now, the system should not care anymore
      item.PreventComponent(CId.UpdateLayer);
    }
  }
}
