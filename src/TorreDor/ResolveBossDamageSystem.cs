/*
 * Applies a BossDamage amount to either the current boss or a treasure box and then removes
 * BossDamage. For a boss, it queues hit and hitpoints-changed events on the boss, scores the
 * amount, records it against the Boss objective plus one BossHit, and updates both passive skill
 * stores. When the remaining boss hitpoints fall to zero, it clears the current boss and marks
 * every boss cell dead. For a treasure box, it lowers the blood count, converts it to displayed
 * levels and cleans up every box cell once the count runs out. Both clean-ups schedule the
 * destroyed sound 1.2 seconds after the item's base event delay.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
  public class ResolveBossDamageSystem : Hex4System
  {
    protected override int[] GetTypeIds()
    {
      return new[] { CId.BossDamage };
    }

    [Inject]
    public IBoard board { get; set; }
    
    [Inject]
    public IBoss boss { get; set; }

    [Inject]
    public IObjectives objectives { get; set; }

    [Inject]
    public ILevel level { get; set; }

    [Inject]
    public IRound round{ get; set; }

    [Inject]
    public IPassiveSkillDataPerRound_Game passiveSkillDatePerRound { get; set; }

    [Inject]
    public IPassiveSkillDataPerRound passiveSkillData { get; set; }

    [Inject]
    public ISettings settings { get; set; }

    [Inject]
    public IUIState uiState { get; set; }
    protected override void Process(Entity item)
    {
      int amount = item.GetComponent<BossDamage>(CId.BossDamage).amount;

      // The boss check comes first, so an item carrying both HittableBoss and HittableTreasureBox
      // is handled as a boss.
      if (item.HasComponent (CId.HittableBoss)) {
        // With no current boss, the damage is dropped and only BossDamage is removed.
        if (boss.currentBoss != null) {
          AddItemEventExplosion (boss.currentBoss, item, Vector3.zero);
          boss.currentBoss.AddComponent<ToBeScored> (CId.ToBeScored).amount = amount;

          int winningCondition;
          // TryGetValue leaves winningCondition at 0 when the level has no Boss condition.
          level.typeWinningConditions.TryGetValue (ItemTypeId.Boss, out winningCondition);
          // This is the boss's total hitpoints for the round: the level's Boss condition plus any
          // extra the round adds.
          var targetWinningCondition = winningCondition + round.GetExtraWinningCondition(ItemTypeId.Boss);

          // Remember winningCondition to check if the animation can find the right index to jump
          var hitpintsStart = targetWinningCondition - objectives.GetTypeCount(ItemTypeId.Boss);

          // Register winning conditions before computing total number of converted items
          objectives.AddType (ItemTypeId.Boss, amount);
          objectives.AddType (ItemTypeId.BossHit, 1);

          // This runs after AddType, so the passive skill data sees objectives that already
          // include this hit.
          passiveSkillData.UpdateBoss(objectives, amount);

          // Calculate item hitpoints to tell graphical layer how may boss icons to remove
          var hitpoints = targetWinningCondition - objectives.GetTypeCount (ItemTypeId.Boss);

          // Example: a target of 10, a Boss count of 4 before the hit and an amount of 3 give
          // hitpintsStart 6 and hitpoints 3, so the view goes from 6 icons to 3.
          ItemEvents.Event boss_ev = AddItemEventDamage (boss.currentBoss, item, hitpoints, hitpintsStart);

          passiveSkillDatePerRound.UpdateBoss(boss, boss_ev, objectives, amount);

          // The check is zero or below, so damage beyond the remaining hitpoints also defeats the
          // boss.
          if (hitpoints <= 0) {
            CleanUpBoss (item, boss.currentBoss);
          }
        }
      }
      else if (item.HasComponent (CId.HittableTreasureBox))
      {
        var tb = item.GetComponent<TreasureBlood>(CId.TreasureBox);
        // This is the blood per displayed level. Example: treasureBlood 300 and treasureLevels 3
        // give 100, so a count of 250 shows 2 levels, and after 60 damage a count of 190 shows 1.
        int treasureLevels = settings.treasureBlood / settings.treasureLevels;
        int hitpointsBefore = tb.count / treasureLevels;
        tb.count = tb.count - amount;
        int hitpoints = tb.count / treasureLevels;

        // The count can go negative; integer division truncates toward zero, so a count of -50
        // with a level size of 100 shows 0 levels.
        if (tb.count <= 0) CleanUpTreasureBox (item);

        AddTreasureBoxEventDamage(item, hitpoints, hitpointsBefore);
      }

      item.RemoveComponent (CId.BossDamage);
    }

    /// <summary>
    /// Queues a HitpointsChanged event on the boss with the start and end hitpoints and the boss's
    /// stun state. The event is timed by the hitting item's base delay and returned so the caller
    /// can pass it on.
    /// </summary>
    private ItemEvents.Event AddItemEventDamage(Entity item, Entity delayItem, int hitpoints, int hitpointsStart)
    {
      ItemEvents itemEventComponent = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
      var eventItemDamage = new ItemEvents.Event { id = ItemEventId.HitpointsChanged };
      eventItemDamage.options ["hitpointsStart"] = hitpointsStart;
      eventItemDamage.options ["hitpoints"] = hitpoints;
      eventItemDamage.options ["stunned"] = boss.isStunned;
      eventItemDamage.AddBaseDelay (delayItem);
      itemEventComponent.events.Add (eventItemDamage);
      return eventItemDamage;
    }

    /// <summary>
    /// Unlike the boss version, this has no stun flag and no base delay, and the event is queued on
    /// the hit item itself.
    /// </summary>
    private ItemEvents.Event AddTreasureBoxEventDamage(Entity item, int hitpoints, int hitpointsStart)
    {
      ItemEvents itemEventComponent = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
      var eventItemDamage = new ItemEvents.Event { id = ItemEventId.HitpointsChanged };
      eventItemDamage.options ["hitpointsStart"] = hitpointsStart;
      eventItemDamage.options ["hitpoints"] = hitpoints;
      itemEventComponent.events.Add (eventItemDamage);
      return eventItemDamage;
    }

    /// <summary>
    /// Queues a Hit event with the given offset on the boss, delayed by the hitting item's base
    /// delay.
    /// </summary>
    private void AddItemEventExplosion(Entity item, Entity delayItem, Vector3 offset)
    {
      ItemEvents itemEventComponent = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
      var eventItemDamage = new ItemEvents.Event { id = ItemEventId.Hit };
      eventItemDamage.options ["offset"] = offset;
      eventItemDamage.AddBaseDelay (delayItem);
      itemEventComponent.events.Add (eventItemDamage);
    }

    /// <summary>
    /// The sound goes on the hit item. Then every item on the Items layer still marked
    /// HittableTreasureBox loses its treasure box components and is flagged DeadBoss for
    /// RemoveDeadBossSystem.
    /// </summary>
    private void CleanUpTreasureBox(Entity item)
    {
      var playSound = item.EnsureComponent<PlaySound>(CId.PlaySound);
      playSound.audioId = AudioId.BossDestroyed;
      if (item.HasComponent(CId.ItemEventsBaseDelay))
      {
        playSound.delay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
      }
      // Example: a base delay of 0.5 gives 1.7 seconds. Without a base delay, 1.2 is added to
      // whatever delay the PlaySound already holds.
      playSound.delay += 1.2f;

      foreach (Entity currentItem in board.FindItemsWithComponent(LayerId.Items, CId.HittableTreasureBox))
      {
        currentItem.RemoveComponent(CId.HittableTreasureBox);
        currentItem.RemoveComponent(CId.TreasureBox);
        currentItem.RemoveComponent(CId.TreasureBoxPivot);
        currentItem.EnsureComponent(CId.DeadBoss);
      }
    }

    /// <summary>
    /// currentBoss is cleared first, so any later BossDamage finds no boss and only drops its
    /// damage. The sound is attached to the boss pivot rather than to the hit item.
    /// </summary>
    private void CleanUpBoss(Entity item, Entity bossPivot)
    {
      boss.currentBoss = null;
      var playSound = bossPivot.EnsureComponent<PlaySound>(CId.PlaySound);
      playSound.audioId = AudioId.BossDestroyed;
      if (item.HasComponent(CId.ItemEventsBaseDelay))
      {
        playSound.delay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
      }
      playSound.delay += 1.2f;

      foreach (Entity bossItem in board.FindItemsWithComponent (LayerId.Items, CId.HittableBoss)) {
        bossItem.RemoveComponent (CId.HittableBoss);
        bossItem.RemoveComponent (CId.Boss);
        bossItem.RemoveComponent (CId.BossPivot);
        bossItem.EnsureComponent (CId.DeadBoss);
      }
    }

  }
}
