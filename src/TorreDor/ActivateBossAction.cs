/*
 * Runs one boss attack turn unless the boss is stunned. It picks an attack, either by the injected
 * index or at random by weight when the index is -1 or less. For each unit of ammo it throws a
 * newly built item from the boss cell onto a random targetable cell. FindPotentialTargets supplies
 * the candidate cells, each used at most once, and InitItems builds the thrown entity from its
 * one-character type code. Each throw marks the boss with a Triggered event and resets and removes
 * whatever sits on the ammo's layer at the target. Movement and Throw events are staggered by
 * settings.bossItemSpawnDelay, and the BossAction phase is entered only if something was thrown.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
  public class ActivateBossAction : Command
  {
    const float DURATION = 0.8f;

    [Inject] public int attackIndex { set; get; }

    [Inject] public IGamePhases phases { get; set; }
    [Inject] public MoveItemToSignal moveItemTo { get; set; }
    [Inject] public IEntityCache entityCache { get; set; }
    [Inject] public ILevel level { get; set; }
    [Inject] public IItemFactory itemFactory { get; set; }
    [Inject] public IBoard board { get; set; }
    [Inject] public ResetItemSignal resetItem { get; set; }
    [Inject] public PrepareNextMoveSignal prepareNextMove {get; set;}
    
    [Inject] public IBoss boss { get; set; }

    [Inject] public ISettings settings { get; set; }

    override public void Execute()
    {
      // A stunned boss skips its regular attack and play moves straight on to the next move.
      if (boss.isStunned) {
        prepareNextMove.Dispatch();
        return;
      }

      BossData currentBoss = boss.currentBossData;

      int numNewItems = 0;
      var potentialTargets = FindPotentialTargets();

      AttackData attack;
      if (attackIndex > -1) {
        // The modulo wraps an out-of-range index: with three attacks, an index of 4 selects attack
        // 1.
        attack = currentBoss.attacks[attackIndex % currentBoss.attacks.Count];
      } else {
        attack = ChooseRandomAttack(currentBoss);
      }
      float delay = 0f;
      for (int a=0; a<attack.ammo.Count; a++) {
        AmmoData ammo = attack.ammo[a];
        for (int i = 0; i < ammo.amount; i++) {
          // Once every candidate cell has been used, the remaining ammo is dropped. The break only
          // leaves the inner loop, so each later ammo entry also breaks on its first step.
          if (potentialTargets.Count == 0) {
            break;
          }
          int randomIndex = Random.Range(0, potentialTargets.Count);
          int targetIndex = potentialTargets[randomIndex];
          // Removing the chosen cell keeps two throws from landing on the same target.
          potentialTargets.RemoveAt(randomIndex);
          numNewItems++;
          // The boss cell is looked up for each throw and becomes the start position of the new
          // item.
          int sourceIndex = board.FindFirstItemIndexWithComponent(LayerId.Items, CId.Boss);
          LayerId sourceLayerId = ammo.layer;
          var bossEntity = board.GetItemAt(LayerId.Items, sourceIndex);
          var events = bossEntity.EnsureComponent<ItemEvents>(CId.ItemEvents);
          var bossEvent = new ItemEvents.Event {
            id = ItemEventId.Triggered
          };
          events.events.Add(bossEvent);

          // The target's colour is read from the Items layer before anything is removed there.
          // InitItems uses it only for the Q type.
          ColorId targetColorId = board.GetItemAt(LayerId.Items, targetIndex).GetComponent<ItemColor>(CId.ItemColor).id;
          var originalItem = board.GetItemAt(sourceLayerId, targetIndex);
          // Whatever occupies the ammo's layer at the target is reset and removed, which makes
          // room for the thrown item on that layer.
          resetItem.Dispatch(originalItem);
          board.RemoveItem(sourceLayerId, targetIndex);

          var newItem = InitItems(ammo.type, sourceIndex, targetIndex, ammo.hitpoints, targetColorId);

          // The Moving component is fetched after this dispatch, and its delay and easing are then
          // overridden so the throws start one after another.
          moveItemTo.Dispatch(newItem, targetIndex, DURATION, false);
          var moving = newItem.GetComponent<Moving>(CId.Moving);

          moving.delay = delay;
          moving.equation = Equations.SineEaseOut;

          var animEvents = newItem.EnsureComponent<ItemEvents>(CId.ItemEvents);
          var animEvent = new ItemEvents.Event {
            id = ItemEventId.Throw,
            delay = delay
          };
          animEvents.events.Add(animEvent);

          // Delays accumulate. With a spawn delay of 0.1, the first three throws wait 0, 0.1 and
          // 0.2.
          delay += settings.bossItemSpawnDelay;
        }
      }

      // With no throws there is nothing to animate, so the BossAction phase is skipped.
      if (numNewItems > 0) {
        phases.Enter(PhaseType.BossAction);
      } else {
        prepareNextMove.Dispatch();
      }
    }

    /// <summary>
    /// Builds a running total of attack probabilities and returns the first attack whose total
    /// exceeds a random roll in [0, total). For example, probabilities 2, 5 and 3 give totals 2, 7
    /// and 10, so a roll of 6 is below 7 and selects the second attack. Null comes back only when
    /// no running total exceeds the roll.
    /// </summary>
    private static AttackData ChooseRandomAttack(BossData currentBoss) {
      var probabilities = new int[currentBoss.attacks.Count];
      int totalProbability = 0;
      for (int i=0; i<currentBoss.attacks.Count; i++) {
        totalProbability += currentBoss.attacks[i].probability;
        probabilities[i] = totalProbability;
      }

      int randomValue = UnityEngine.Random.Range(0, totalProbability);
      for (int i = 0; i < currentBoss.attacks.Count; i++) {
        if (randomValue < probabilities[i]) {
          return currentBoss.attacks[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Creates an entity and initialises it by a one-character type code, starting at the boss
    /// cell. An unknown code leaves the entity created but uninitialised. Hitpoints go only to the
    /// types whose factory call takes them.
    /// </summary>
    private Entity InitItems(string type, int sourceIndex, int targetIndex, int hitpoints, ColorId colorId) {
      var entity = entityCache.CreateEntity();
      switch(type) {
      case "=":
        itemFactory.InitLayeredItem(entity, sourceIndex, false, hitpoints);
        break;

      case "d":
        itemFactory.InitDirtGem(entity, sourceIndex, false, hitpoints);
        break;

      case "V":
        itemFactory.InitViralItem(entity, sourceIndex);
        break;

      case "W":
        itemFactory.InitViralFactoryItem(entity, sourceIndex);
        break;

      case "#":
        itemFactory.InitCagedCover(entity, sourceIndex, false, hitpoints, "");
        break;

      case "J":
        itemFactory.InitTapeCover(entity, sourceIndex, false, hitpoints, "");
        break;

      // Unlike the other codes, C changes the target cell at once, while the thrown item is only
      // just being created at the boss cell.
      case "C":
        itemFactory.InitCreatorFields(entity, sourceIndex, false, hitpoints);

        // destroy target item and spawn window gem
        var originalTargetItem = board.GetItemAt(LayerId.Items, targetIndex);
        resetItem.Dispatch(originalTargetItem);
        board.RemoveItem(LayerId.Items, targetIndex);

        var windowGemEntity = entityCache.CreateEntity();
        itemFactory.InitWindowGem(windowGemEntity, targetIndex);
        board.SetItemAt(LayerId.Items, windowGemEntity, targetIndex);
        break;

      case "i":
        itemFactory.InitIcanItem(entity, sourceIndex, false, hitpoints);
        break;

      case "Q":
        itemFactory.InitQuestionGem(entity, sourceIndex, colorId);
        break;
      }

      return entity;
    }

    /// <summary>
    /// Collects cells whose Items-layer entity is TargetableByBoss, then drops any cell where an
    /// entity on any layer is SwapBlocking or PreventBossTargeting. Iterating backwards lets
    /// RemoveAt run without skipping the next entry.
    /// </summary>
    private IList<int> FindPotentialTargets() {
      var allIndices = board.FindItemIndicesWithComponent(LayerId.Items, CId.TargetableByBoss);
      for (int a=allIndices.Count-1; a >= 0; a--) {
        var entities = board.GetItemsAt(allIndices[a]);
        for (int i=0; i < entities.Count; i++) {
          if (entities[i].HasComponent(CId.SwapBlocking) ||
              entities[i].HasComponent(CId.PreventBossTargeting)) {
            allIndices.RemoveAt(a);
            break;
          }
        }
      }
      return allIndices;
    }
  }
}
