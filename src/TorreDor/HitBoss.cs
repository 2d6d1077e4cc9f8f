/*
 * Applies a hit to the boss or the treasure box among the given cells. On the first HittableBoss
 * cell it adds BossDamage for the injected damage and a random hit sound, then stops. The sound is
 * delayed like the item's events when a base delay exists. A HittableTreasureBox cell gives 1
 * damage to the first TreasureBox on the board, unless that box already has pending damage.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
  public class HitBoss : Command
  {
    [Inject] public IList<int> indices { set; get; }
    [Inject] public int damage { set; get; }
    [Inject] public bool stun { set; get; }

    [Inject] public IBoard board { get; set; }
    [Inject] public IBoss boss { get; set; }

    private static AudioId[] _bossHitAudio = new AudioId[] { AudioId.BossHit1, AudioId.BossHit2, AudioId.BossHit3 };

    override public void Execute() {

      for (int i=0, count=indices.Count; i < count; i++) {
        var e = board.GetItemAt(LayerId.Items, indices[i]);
        if (e.HasComponent(CId.HittableBoss)) {

          var bossDmg = e.AddComponent<BossDamage>(CId.BossDamage);
          bossDmg.amount = damage;

          var playSound = e.EnsureComponent<PlaySound>(CId.PlaySound);
          playSound.audioId = _bossHitAudio[SeededRandom.NextInt(_bossHitAudio.Length)];
          // The sound takes the entity's base event delay, so it lines up with that item's other
          // delayed events.
          if (e.HasComponent(CId.ItemEventsBaseDelay)) {
            playSound.delay = e.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
          }

          // The stun flag can only be turned on here; a false stun never clears an existing stun.
          boss.isStunned = boss.isStunned || stun;
          // Both branches leave after the first boss cell, so the boss is hit at most once per
          // command.
          if (boss.isStunned) {
           break;
          } else {
            // A hit on an unstunned boss resets the counter that ActivateBossStunnedAction uses
            // for its interval check.
            boss.hitNumInStunned = 0;
            return;
          }
        } else if (e.HasComponent (CId.HittableTreasureBox)) {
          var treasureBoxIndices = board.FindItemIndicesWithComponent (LayerId.Items, CId.TreasureBox);
          if (treasureBoxIndices.Count > 0) {
            var tbe = board.GetItemAt (LayerId.Items, treasureBoxIndices [0]);
            // Skipping a box that already has BossDamage keeps several treasure-box cells in one
            // call from damaging it more than once.
            if(!tbe.HasComponent(CId.BossDamage)) {
              var tbDmg = tbe.AddComponent<BossDamage>(CId.BossDamage);
              tbDmg.amount = 1;

              // The sound goes on the hit cell's entity, while the damage goes on the treasure box
              // entity.
              var tbSound = e.EnsureComponent<PlaySound>(CId.PlaySound);
              tbSound.audioId = _bossHitAudio[SeededRandom.NextInt(_bossHitAudio.Length)];
            }
          }
        }
      }
    }
  }
}
