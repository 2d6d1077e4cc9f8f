/*
 * A boost that may select any cell where some layer holds an entity with Hitpoints, a HittableBoss
 * or a HittableTreasureBox component.
 */
using Entitas;
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
  public class HandleTileClearBoost : HandleBoost
  {
    protected override bool IsSelectable(int index) {
      var items = board.GetItemsAt(index);
      var isHittableTarget = false;
      // The loop does not stop at a match; the result is true if any entity at the cell qualifies.
      for (int i=0, count=items.Count; i<count; i++) {
        var item = items[i];
        if (item.HasComponent(CId.Hitpoints) ||
          item.HasComponent(CId.HittableBoss) ||
          item.HasComponent(CId.HittableTreasureBox)) {
          isHittableTarget = true;
        }
      }
      return isHittableTarget;
    }
  }
}
