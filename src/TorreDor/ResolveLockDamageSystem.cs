/*
 * Resolves Damage on lock covers that hold Lock_Hitpoints. When the Damage comes from the
 * key-to-lock step in MoveSystem or ResolveDamageSystem, that step has already lowered the lock
 * hitpoint, so the stored amount is the value after the hit and amount + 1 is taken as the value
 * before it. A lock at zero, or a lock hit by destroying damage, adds one to RegisterObjective and
 * is charged, scored and dissolved in the same way as in ResolveDamageSystem. A HitpointsChanged
 * event is then queued, and Damage and Bullet_Hit are prevented.
 */
using Entitas;
using System;
using UnityEngine;

namespace TorreDor
{
  public class ResolveLockDamageSystem : Hex4System
  {
    [Inject]
    public ResetItemSignal resetItem { get; set; }

    [Inject]
    public ScoreItemHitsSignal scoreItemHits { get; set; }

    [Inject]
    public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

    [Inject]
    public DissolveItemSignal dissolveItem { get; set; }


    [Inject]
    public IPassiveSkillDataPerRound_Game passiveSkillDataPer_Game { get; set; }

    [Inject]
    public IBoard board { get; set; }


    [Inject]
    public HitItemSignal hitItem { get; set; }

    protected override int[] GetTypeIds()
    {
      return new[] { CId.Lock_Hitpoints, CId.Damage };
    }

    protected override void Process(Entity item)
    {
      scoreItemHits.Dispatch (item);

      var hp = item.GetComponent<Hitpoints> (CId.Lock_Hitpoints);
      // Example: a lock at 2 that is hit by a matching key is already stored as 1, so the event
      // goes from 2 to 1.
      var oldHp = hp.amount + 1;
      var dmg = item.GetComponent<Damage> (CId.Damage);

      // Non-destroying damage only clamps the stored amount at zero and does not subtract again.
      hp.amount = dmg.destroy ? 0 : Math.Max (0, hp.amount);

      if (hp.amount <= 0)
      {
        // Each opened lock adds one objective unit, unlike ResolveDamageSystem, which adds the
        // hitpoints lost.
        item.EnsureComponent<RegisterObjective>(CId.RegisterObjective).amount++;
        Remove (item, !dmg.destroy);
      }

      AddItemEvent (item, hp, oldHp);

      item.PreventComponent (CId.Damage);
      item.PreventComponent (CId.Bullet_Hit);

      passiveSkillDataPer_Game.UpdateItemComponent(item, null);
    }

    private void Remove(Entity item, bool spawnItem)
    {
      item.EnsureComponent (CId.Charge);

      if (!item.HasComponent (CId.PreventScoring)) {
        item.EnsureComponent<ToBeScored> (CId.ToBeScored);
      }

      if (item.HasComponent (CId.Dissolvable)) {
        removeAndScoreItem.Dispatch (item, new RemoveAndScoreItem.Options{
          removeView = false,
          spawnItem = spawnItem
        });
        dissolveItem.Dispatch (item);
      }
    }

    private void AddItemEvent(Entity item, Hitpoints hitpoints, int hitpointsStart)
    {
      ItemEvents itemEventComponent = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
      var eventItemDamage = new ItemEvents.Event { id = ItemEventId.HitpointsChanged };
      eventItemDamage.options ["hitpointsStart"] = hitpointsStart;
      eventItemDamage.options ["hitpoints"] = hitpoints.amount;
      eventItemDamage.AddBaseDelay (item);
      itemEventComponent.events.Add (eventItemDamage);

      if (item.HasComponent (CId.Bullet_Hit)) {
        var b = item.GetComponent<Bullet_Dissolve> (CId.Bullet_Hit);
        eventItemDamage = new ItemEvents.Event { id = ItemEventId.Bullet_Hit };
        eventItemDamage.options ["directions"] = b.direction;
        eventItemDamage.AddBaseDelay (item);
        itemEventComponent.events.Add (eventItemDamage);
      }
    }
  }
}
