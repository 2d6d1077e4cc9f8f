/*
 * Moves an entity along its MovePath once per tick. It adds the ticker's delta to the path clock
 * and consumes every step whose target time, plus the path delay, has passed. It then places the
 * entity at the final position or at a point interpolated between the previous and current steps.
 * When a converted entity passes a step that matches its converter's changeScreenPos, the item
 * factory re-initialises it as the kind its ConverterType names, and it keeps its existing
 * MovePath and ScreenPosition. Each position change goes through UpdatePosition, which flags
 * UpdateScreenPosition, and reaching the end queues a bounce event and a sound.
 */
using System;
using Entitas;
using Alsanor.Utils;
using UnityEngine;

namespace TorreDor
{
  public class MoveSystem : Hex4System
  {
    [Inject]
    public ITimeTicker timeTicker { get; set; }

    [Inject]
    public IColors colors { get; set; }

    [Inject]
    public IItemFactory itemFactory { get; set; }

    [Inject]
    public IBoard board { get; set; }

    protected override int[] GetTypeIds()
    {
      return new[] { CId.MovePath, CId.ScreenPosition };
    }

    protected override void Process(Entity item)
    {
      var movePath = item.GetComponent<MovePath>(CId.MovePath);

      movePath.currentTime += timeTicker.delta;

      MoveStep moveStep = movePath.currentStep;

      // The loop can consume several steps in one tick when the delta is large, so a slow frame
      // jumps ahead instead of advancing only one step per frame.
      while(moveStep != null)
      {
        // Step target times are measured from the path start, and delay shifts the whole path. For
        // example, a target time of 0.5 with a delay of 0.2 is reached only once currentTime is at
        // least 0.7.
        if (movePath.currentTime < moveStep.targetTime + movePath.delay)
        {
          break;
        }

        if (item.HasComponent(CId.Converted))
        {
          var pos = item.GetComponent<ConverterType>(CId.ConverterType).changeScreenPos;
          // The comparison uses exact float equality, so conversion happens only when a reached
          // step's target equals the converter's change position exactly.
          if (pos.x == moveStep.targetPosition.x && pos.y == moveStep.targetPosition.y)
          {
            ProcessConverter(item);
          }
        }

        moveStep = movePath.AdvanceToNextStep();

        //Factor of how much we want the wait step to move towards the real time
        //this is to not get stuck if there are frame rate problems
        const float timeSmoothingFactor = 0.8f;
        if(moveStep != null && moveStep.isWaitStep)
        {
          // Example: with currentTime 1.0 and a wait step whose targetTime is 2.0, the new
          // targetTime is 0.2 * 1.0 + 0.8 * 2.0 = 1.8, which moves the end of the wait 20% of the
          // way toward the present.
          moveStep.targetTime = (1 - timeSmoothingFactor) * movePath.currentTime + timeSmoothingFactor * moveStep.targetTime;
        }
      }

      if(moveStep == null)
      {
        // We have passed the last position on the path. Now Mark the item as no longer moving.
        var targetPos = movePath.previousStep.targetPosition;
        UpdatePosition(item, targetPos.x, targetPos.y);
        Bounce(item);
        // Removing MovePath ends the movement, so the final placement, bounce and sound happen
        // once per path.
        item.RemoveComponent(CId.MovePath);
      }
      else if (movePath.previousStep != null)
      {
        // Both values use the same delay offset as the loop above. Example: previous step at 1.0,
        // current step at 1.5, delay 0 and currentTime 1.2 give deltaTime 0.5 and timeIn 0.2.
        var deltaTime = moveStep.targetTime - movePath.previousStep.targetTime;
        var timeIn = movePath.currentTime - (movePath.previousStep.targetTime+movePath.delay);

        var startPosition = movePath.previousStep.targetPosition;
        var endPosition = moveStep.targetPosition;

        var nextStep = movePath.nextStep;
        // The QuadEaseIn curve is used when this segment is the last one on the path or is
        // followed by a wait step; every other segment is interpolated linearly.
        var easeOut = nextStep == null || nextStep.isWaitStep;
        float x = TweenPosition(timeIn, deltaTime, endPosition.x, startPosition.x, easeOut);
        float y = TweenPosition(timeIn, deltaTime, endPosition.y, startPosition.y, easeOut);
        UpdatePosition(item, x, y);
      }
    }

    /// <summary>
    /// When the moving item is a key, each lock on the Covers layer with the same colour gets a
    /// non-destroying Damage and loses one lock hitpoint, clamped at zero.
    /// </summary>
    private void CheckKeyLock(Entity item)
    {
      if (item.HasComponent(CId.Key))
      {
        ItemColor key = item.GetComponent<ItemColor>(CId.ItemColor);
        foreach (Entity lockItem in board.FindItemsWithComponent(LayerId.Covers, CId.Lock))
        {
          if (lockItem.GetComponent<ItemColor>(CId.Lock_Color).id == key.id)
          {
            lockItem.EnsureComponent<Damage>(CId.Damage).destroy = false;

            var hitpointsComponent = lockItem.GetComponent<Hitpoints>(CId.Lock_Hitpoints);
            hitpointsComponent.amount = Math.Max(0, hitpointsComponent.amount - 1);
          }
        }
      }
    }

    /// <summary>
    /// The current MovePath and ScreenPosition are read before the Init call and written back after
    /// it, so the item keeps its movement state whatever the factory sets. Removing Converted makes
    /// the conversion happen once.
    /// </summary>
    protected void ProcessConverter(Entity item)
    {
      var converter = item.GetComponent<ConverterType>(CId.ConverterType);
      var id = converter.id;
      var hitpoints = converter.hitpoints;
      var movePath = item.GetComponent<MovePath>(CId.MovePath);
      var scrPosComp = item.GetComponent<ScreenPosition>(CId.ScreenPosition);
      var index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;

      CheckKeyLock(item);

      if (ConverterTypeId.Gem == id)
      {
        itemFactory.InitNormalGem(item, index, colors.GetRandomColor());
      }
      else if (ConverterTypeId.Bullet == id)
      {
        itemFactory.InitBullet(item, index);
      }
      else if (ConverterTypeId.Bomb == id)
      {
        itemFactory.InitBomb(item, index);
      }
      else if (ConverterTypeId.Cannon == id)
      {
        itemFactory.InitCannonGem(item, index, colors.GetRandomColor(), 7);
      }
      else if (ConverterTypeId.Ice == id)
      {
        itemFactory.InitDirtGem(item, index, false, hitpoints);
      }
      else if (ConverterTypeId.Question == id)
      {
        itemFactory.InitQuestionGem(item, index, colors.GetRandomColor());
      }
      else if (ConverterTypeId.Rainbow == id)
      {
        itemFactory.InitRainbow(item, index);
      }
      else if (ConverterTypeId.Ranbomb == id)
      {
        // Integer UnityEngine.Random.Range excludes its upper bound, so type is 1, 2 or 3 with
        // equal chance, giving a bullet, a bomb or a rainbow.
        var type = UnityEngine.Random.Range(1, 4);
        if (type == 1)
        {
          itemFactory.InitBullet(item, index);
        }
        else if (type == 2)
        {
          itemFactory.InitBomb(item, index);
        }
        else
        {
          itemFactory.InitRainbow(item, index);
        }
      }
      else if (ConverterTypeId.RandomIce == id)
      {
        // The integer range 1 to 6 excludes 6, so the dirt gem gets 1 to 5 hitpoints.
        var count = UnityEngine.Random.Range(1, 6);  // random ice count
        itemFactory.InitDirtGem(item, index, false, count);
      }
      item.ReplaceComponent(CId.MovePath, movePath);
      item.ReplaceComponent(CId.ScreenPosition, scrPosComp);
      item.RemoveComponent(CId.Converted);
    }


    /// <summary>
    /// With easeOut set, this returns startPos plus the eased change; otherwise it blends linearly.
    /// Mathf.Lerp clamps its fraction to 0..1, so a currentTime past the duration gives targetPos.
    /// </summary>
    private float TweenPosition(float currentTime, float duration, float targetPos, float startPos, bool easeOut)
    {
      if (easeOut)
      {
        var change = Alsanor.Utils.Equations.QuadEaseIn(currentTime, duration, 0, targetPos - startPos);
        return startPos + change;
      }

      return Mathf.Lerp(startPos, targetPos, currentTime / duration);
    }

    private void UpdatePosition(Entity item, float x, float y)
    {
      var scrPos = item.GetComponent<ScreenPosition>(CId.ScreenPosition);
      scrPos.x = x;
      scrPos.y = y;
      item.EnsureComponent(CId.UpdateScreenPosition);
    }

    /// <summary>
    /// When PreventItemEvents is present, nothing is queued: neither the bounce event nor the
    /// sound. Otherwise the Trickling sound goes into a PlaySound component, which PlaySoundSystem
    /// plays once its delay runs out.
    /// </summary>
    private void Bounce(Entity item)
    {
      if(item.HasComponent(CId.PreventItemEvents))
      {
        return;
      }

      ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
      ItemEvents.Event ev = new ItemEvents.Event { id = ItemEventId.Bounce };
      itemEvents.events.Add(ev);

      var playSound = item.AddComponent<PlaySound>(CId.PlaySound);
      playSound.audioId = AudioId.Trickling;
    }
  }
}
