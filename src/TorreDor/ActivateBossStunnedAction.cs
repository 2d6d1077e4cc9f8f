/*
 * Runs the attack a stunned boss makes on qualifying stun hits. It throws up to
 * stunned_attack_amount question boxes from the boss cell onto random targetable cells and tags
 * each one with the boss's spawning set name. The throw loop mirrors the regular boss attack:
 * FindPotentialTargets gives distinct cells, the Items-layer item at each target is reset and
 * removed, and movement and Throw events are staggered by settings.bossItemSpawnDelay. Once the
 * set exists and is non-empty, the BossAction phase is entered even if no cell was free. Every
 * other path prepares the next move instead.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
  public class ActivateBossStunnedAction : Command
  {
    const float DURATION = 0.8f;

    [Inject] public int hitNumInStunned { get; set; }
    [Inject] public IGamePhases phases { get; set; }
    [Inject] public MoveItemToSignal moveItemTo { get; set; }
    [Inject] public IEntityCache entityCache { get; set; }
    [Inject] public ILevel level { get; set; }
    [Inject] public IItemFactory itemFactory { get; set; }
    [Inject] public IBoard board { get; set; }
    [Inject] public ResetItemSignal resetItem { get; set; }
    [Inject] public PrepareNextMoveSignal prepareNextMove { get; set; }
    
    [Inject] public IBoss boss { get; set; }

    [Inject] public ISettings settings { get; set; }
    [Inject] public IGameConfig gameConfig { get; set; }

    override public void Execute()
    {
      // Only a stunned boss acts here; otherwise play continues at once.
      if (!boss.isStunned) {
        prepareNextMove.Dispatch();
        return;
      }


      var currentBoss = boss.currentBossData;
      // A boss configured with zero or negative stunned ammo never makes a stunned attack.
      if (currentBoss.stunned_attack_amount <= 0) {
        prepareNextMove.Dispatch();
        return;
      }
      var amount = currentBoss.stunned_attack_amount;
      // The interval counts the configured gap plus the triggering hit itself.
      var interval = currentBoss.stunned_attack_interval + 1;
      var spawnSet = currentBoss.stunned_attack_spawingset;

      // Attacks on stun hit 1 and then every interval hits after it. With stunned_attack_interval
      // 2, interval is 3 and hits 1, 4 and 7 trigger.
      if (boss.hitNumInStunned == 1 ||
          (boss.hitNumInStunned > 1 && (boss.hitNumInStunned-1) % interval == 0)) {

        var set = gameConfig.GetSpawiningSet(spawnSet);
        // A missing or empty spawning set cancels the attack and falls through to preparing the
        // next move.
        if (set != null && set.items.Count > 0) {
          var potentialTargets = FindPotentialTargets();

          float delay = 0f;
          for (int a=0; a<amount; a++) {
            if (potentialTargets.Count == 0) {
              break;
            }
            int randomIndex = Random.Range(0, potentialTargets.Count);
            int targetIndex = potentialTargets[randomIndex];
            potentialTargets.RemoveAt(randomIndex);
            int sourceIndex = board.FindFirstItemIndexWithComponent(LayerId.Items, CId.Boss);
            // Unlike the regular attack, the item removed at the target always comes from the
            // Items layer.
            LayerId sourceLayerId = LayerId.Items;
            var bossEntity = board.GetItemAt(LayerId.Items, sourceIndex);
            var events = bossEntity.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var bossEvent = new ItemEvents.Event {
              id = ItemEventId.Triggered
            };
            events.events.Add(bossEvent);

            ColorId targetColorId = board.GetItemAt(LayerId.Items, targetIndex).GetComponent<ItemColor>(CId.ItemColor).id;
            var originalItem = board.GetItemAt(sourceLayerId, targetIndex);
            resetItem.Dispatch(originalItem);
            board.RemoveItem(sourceLayerId, targetIndex);

            // The fixed code a yields a question box coloured like the target's previous item. The
            // hitpoints value of 1 is not used by this InitItems.
            var newItem = InitItems("a", sourceIndex, targetIndex, 1, targetColorId);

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

            delay += settings.bossItemSpawnDelay;
            // Each question box stores the set's name rather than its contents.
            var comp = newItem.EnsureComponent<SpawnSet>(CId.SpawnSet);
            comp.spawnSetName = spawnSet;
          }
          // This is reached after the loop whether or not any target was found.
          phases.Enter(PhaseType.BossAction);
          return;
        }
      }

      prepareNextMove.Dispatch();
    }

    private static GameConfig.SpawingItem GetSpawningItem(GameConfig.SpawingSet spawningSet) {
      int totalValue = SeededRandom.NextInt(spawningSet.items[spawningSet.items.Count-1].accumulatedProbability);

      GameConfig.SpawingItem item = null;
      foreach (var it in spawningSet.items) {
        if (totalValue < it.accumulatedProbability) {
          item = it;
          break;
        }
      }
      return item;
    }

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
    /// Only code a builds anything; any other code returns a blank entity.
    /// </summary>
    private Entity InitItems(string type, int sourceIndex, int targetIndex, int hitpoints, ColorId colorId) {
      var entity = entityCache.CreateEntity();
      switch(type) {
        case "a":
          itemFactory.InitQuestionBox(entity, sourceIndex, colorId);
          break;
        default:
          break;
      }

      return entity;
    }

    /// <summary>
    /// Uses the same filtering as the regular attack: cells that are TargetableByBoss on the Items
    /// layer, minus any cell holding a SwapBlocking or PreventBossTargeting entity. The backward
    /// loop keeps RemoveAt from skipping entries.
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
