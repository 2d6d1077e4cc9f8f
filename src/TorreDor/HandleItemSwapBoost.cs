/*
 * A boost whose selectable cells are the ones itemHelper reports as swappable. SwapItems sends the
 * Items-layer entities of two cells toward each other's cell over
 * settings.swapItemBoostMoveDuration.
 */
using Entitas;
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
  public class HandleItemSwapBoost : HandleBoost
  {
    [Inject] public IItemHelper itemHelper { set; get; }
    [Inject] public MoveItemToSignal moveItemTo { set; get; }
    [Inject] public ISettings settings { set; get; }

    protected override bool IsSelectable(int index) {
      return itemHelper.IsSwappable(index);
    }

    /// <summary>
    /// Both entities are read before either move is dispatched. This method dispatches movement
    /// only and does not reassign board slots itself.
    /// </summary>
    protected void SwapItems(int originIndex, int targetIndex) {
      var origin = board.GetItemAt(LayerId.Items, originIndex);
      var target = board.GetItemAt(LayerId.Items, targetIndex);

      float duration = settings.swapItemBoostMoveDuration;

      moveItemTo.Dispatch(origin, targetIndex, duration, false);
      moveItemTo.Dispatch(target, originIndex, duration, false);
    }
  }
}
