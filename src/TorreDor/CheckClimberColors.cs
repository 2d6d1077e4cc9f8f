/*
 * Recolours climbers so that none of them sits in a match. Each climber cell comes from the
 * injected list, or from every climber on the board when the list is null, and is checked with
 * findCombosHelper. While a combo exists, the climber is reinitialised with a random colour and
 * checked again.
 */
using strange.extensions.command.impl;
using UnityEngine;
using System.Collections.Generic;
using Entitas.Unity;

namespace TorreDor
{
  public class CheckClimberColors : Command
  {
    [Inject] public List<int> climberIndices { get; set; }

    [Inject] public IItemFactory itemFactory { get; set; }

    [Inject] public IItemHelper itemHelper { get; set; }

    [Inject] public IRound round { get; set; }

    [Inject] public IBoard board { get; set; }

    [Inject] public IFindCombosHelper findCombosHelper {get; set;}

    public override void Execute()
    {
      if (climberIndices == null) {
        climberIndices = itemHelper.GetIndices(ItemTypeId.Climber);
      }

      var combos = new List<Combo>();
      foreach(var index in climberIndices) {
        var item = board.GetItemAt(LayerId.Items, index);
        var affectedIndices = new List<int> {index};
        findCombosHelper.Execute(combos, affectedIndices, true);

        // Recolouring is capped at 20 attempts per climber, so a board where every colour matches
        // cannot loop forever; a combo may then remain.
        int recursionBreakValue = 20;
        while(recursionBreakValue-- > 0 && combos.Count > 0) {
          combos.Clear();
          ColorId newColor = round.GetRandomColor(false);
          itemFactory.InitClimber(item, index, newColor);

          findCombosHelper.Execute(combos, affectedIndices, true);
        }
      }
    }
  }
}
