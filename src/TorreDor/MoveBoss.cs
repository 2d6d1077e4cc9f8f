/*
 * Relocates the boss to a random free position, then always dispatches refilling. The move happens
 * only while the Boss objective count is below the boss's hitpoints and the boss is not stunned.
 * FindNextPosition gathers every other cell where HasEnoughFreeSpaceForBoss holds, using IsFree
 * for each part cell. For each part offset, the item already at the new cell is recycled and
 * dissolved, the boss part is moved there and set on the board, and a fresh empty item fills the
 * old cell.
 */
using Entitas;
using Entitas.Unity;
using strange.extensions.command.impl;
using UnityEngine;
using System.Collections.Generic;

namespace TorreDor
{
  public class MoveBoss : Command
  {
    [Inject] public IBoard board { get; set; }
    [Inject] public ILevel level { get; set; }
    [Inject] public IItemFactory factory { get; set; }
    [Inject] public IEntityCache entityCache { get; set; }

    [Inject] public MoveItemToSignal moveItemTo { get; set; }
    [Inject] public HandleRefillingSignal handleRefilling { get; set; }

    [Inject] public IBoss boss { get; set; }
    [Inject] public EnterHandleItemsSignal enterHandleItems { get; set; }
    [Inject] public ResetItemSignal resetItem { get; set; }
    [Inject] public HitAllLayersSignal hitAllLayers { get; set; }

    [Inject] public DissolveItemSignal dissolveItem { get; set; }

    [Inject] public IObjectives objectives { get; set; }

    override public void Execute()
    {
      // With 10 hitpoints, objective counts 0 to 9 allow a move; at 10 or more the boss stays put.
      if (objectives.GetTypeCount (ItemTypeId.Boss) < boss.currentBossData.hitpoints && !boss.isStunned) {
        BossData currentBoss = boss.currentBossData;

        int prevBossIndex = boss.currentBoss.GetComponent<BoardPosition>(CId.BoardPosition).index;
        int newBossIndex = FindNextPosition(currentBoss, prevBossIndex);
        // A result of -1 means no free position exists, so the boss stays and only refilling
        // follows.
        if (newBossIndex != -1) {

          for (int i = 0; i < currentBoss.partOffsets.Length; i++) {

            int offset = currentBoss.partOffsets[i];
            // NONE marks the part that sits on the anchor index itself. Any other offset is passed
            // to GetNeighborIndex relative to the anchor.
            int prevIndex = offset != BoardNeighbors.NONE ? board.GetNeighborIndex(prevBossIndex, offset) : prevBossIndex;
            int newIndex = offset != BoardNeighbors.NONE ? board.GetNeighborIndex(newBossIndex, offset) : newBossIndex;

            // The destination's occupant is recycled and dissolved before the boss part takes its
            // slot.
            Entity newTopEntity = board.GetItemAt(LayerId.Items, newIndex);
            newTopEntity.AddComponent(CId.Recycle);
            dissolveItem.Dispatch(newTopEntity);

            // the top entity should never be already moving, so no callback is used
            Entity prevTopEntity = board.GetItemAt(LayerId.Items, prevIndex);
            moveItemTo.Dispatch(prevTopEntity, newIndex, 0.5f, false);
            // The board slot is reassigned right away while the part animates toward it over 0.5.
            board.SetItemAt(LayerId.Items, prevTopEntity, newIndex);

            // Each vacated cell is filled with a fresh empty Items-layer entity.
            Entity empty = entityCache.CreateEntity();
            factory.InitEmptyItem(empty, prevIndex, LayerId.Items);
            board.SetItemAt(LayerId.Items, empty, prevIndex);
          }
        }
      }
      handleRefilling.Dispatch();
    }

    /// <summary>
    /// Chooses uniformly among all cells except the current one where the whole boss footprint
    /// fits, or returns -1 when there are none.
    /// </summary>
    private int FindNextPosition(BossData boss, int currentPosition) {
      var freeIndices = new List<int>();
      for (int i = 0; i < board.count; i++) {
        if (i != currentPosition && HasEnoughFreeSpaceForBoss(i)) {
          freeIndices.Add(i);
        }
      }
      if (freeIndices.Count > 0) {
        return freeIndices[Random.Range(0, freeIndices.Count)];
      }
      return -1;
    }

    private bool HasEnoughFreeSpaceForBoss(int index) {
      BossData boss = this.boss.currentBossData;
      bool isFreeIndex = true;

      Entity fieldItem = board.GetItemAt (LayerId.Fields, index);
      // A Switcher or Pipe on the Fields layer at the anchor rules the position out before any
      // part is checked.
      if (fieldItem.HasComponent (CId.Switcher) || fieldItem.HasComponent (CId.Pipe)) {
        isFreeIndex = false;
        return isFreeIndex;
      }

      // Every part cell must pass IsFree, and the first failing part ends the check.
      for (int i = 0; i < boss.partOffsets.Length; i++) {
        int offset = boss.partOffsets[i];
        int partIndex = offset != BoardNeighbors.NONE ? board.GetNeighborIndex(index, offset) : index;
        if (!IsFree(partIndex)) {
          isFreeIndex = false;
          break;
        }
      }
      return isFreeIndex;
    }

    private bool IsFree(int index) {
      // Indices outside 0 to board.count - 1 count as not free.
      if (index < 0 || index >= board.count) {
        return false;
      }

      bool isFree = true;
      IList<Entity> items = board.GetItemsAt(index);
      // Entry 1 of the cell's item list is treated as the top item that is checked for Swappable
      // or Empty.
      Entity topItem = items[1];

      Entity fieldItem = board.GetItemAt (LayerId.Fields, index);
      if (fieldItem.HasComponent (CId.Switcher) || fieldItem.HasComponent (CId.Pipe)) {
        return false;
      }

      // A cell is free only when its top item is swappable or empty and no entity on any layer is
      // Blocking or SwapBlocking.
      if (topItem.HasComponent(CId.Swappable) || topItem.HasComponent(CId.Empty)) {
        for (int i=0; i<items.Count; i++) {
          Entity item = items[i];
          if (item.HasComponent(CId.Blocking) || item.HasComponent(CId.SwapBlocking)) {
            isFree = false;
            break;
          }
        }
      } else {
        isFree = false;
      }
      return isFree;
    }
  }
}
