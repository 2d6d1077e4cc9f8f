/*
 * Credits an item's RegisterObjective amount to the objectives under its ItemType. If the item has
 * an ItemColor, it also credits one unit of that colour. RegisterObjective is then removed so each
 * registration counts once. While an event shop is active and the item type is the event currency,
 * the same amount, floored at zero, is also added to the victory view's event currency count.
 */
using Entitas;

namespace TorreDor
{
  public class RegisterObjectivesSystem : Hex4System
  {
    [Inject]
    public IObjectives objectives { get; set; }

    [Inject]
    public IActivityConfig activityConfig { get; set; }

    [Inject]
    public IUIState uiState { get; set; }

    protected override int[] GetTypeIds ()
    {
      return new[] { CId.RegisterObjective, CId.ItemType };
    }

    protected override void Process (Entity item)
    {
      var register = item.GetComponent<RegisterObjective> (CId.RegisterObjective);
      var itemType = item.GetComponent<ItemType>(CId.ItemType);
      objectives.AddType (itemType.id, register.amount);

      // add coins to victory view for event display
      if (activityConfig.eventShopEventID > 0)
      {
        if (activityConfig.eventShopCurrencyType == itemType.id)
        {
          // A negative amount still reaches objectives.AddType, but the victory view shows it as
          // zero; for example, -2 adds 0.
          int  addCount = register.amount > 0 ? register.amount : 0;
          uiState.victoryView.eventCurreyCount += addCount;
        }
      }

      if (item.HasComponent(CId.ItemColor))
      {
        var convertComponent = item.GetComponent<ItemColor>(CId.ItemColor);
        // The colour credit is always 1, whatever amount was registered.
        objectives.AddColor(convertComponent.id, 1);

        //资源可视化
        uiState.victoryView.AddColorCountByOneMove(convertComponent.id, 1);
      }
      item.RemoveComponent (CId.RegisterObjective);
    }
  }
}
