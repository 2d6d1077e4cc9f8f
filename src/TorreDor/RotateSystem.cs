/*
 * Rotates an item carrying Rotating when a ToRotate request arrives, but only if isRotating is set
 * and the round's last action was a swap. The new direction, one of the six values 0 to 5, is sent
 * out as a Rotate item event. ToRotate is removed in every case, so requests that arrive after
 * other actions are dropped rather than kept for later.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    internal class RotateSystem : Hex4System
    {

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IRound round { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.Rotating, CId.ToRotate };
        }

        protected override void Process(Entity item)
        {
            Rotating rot = item.GetComponent<Rotating>(CId.Rotating);

            if (rot.isRotating && round.lastActionType == LevelStepAction.SWAP)
            {

                if (settings.rotateCannonRandomly)
                {
                    // The current direction is taken out of the six choices and the seeded random
                    // index picks one of the remaining five. For example, from direction 2 the
                    // choices are 0, 1, 3, 4 and 5.
                    List<int> otherDirections = new List<int> { 0, 1, 2, 3, 4, 5};
                    otherDirections.Remove(rot.direction);
                    rot.direction = otherDirections[Alsanor.Utils.SeededRandom.NextInt(5)];

                }
                else
                {
                    // Otherwise the direction steps to the next value, and 5 wraps back to 0.
                    rot.direction++;
                    if (rot.direction >= 6)
                    {
                        rot.direction = 0;
                    }
                }

                ItemEvents itemEventComponent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

                var ev = new ItemEvents.Event { id = ItemEventId.Rotate };
                ev.options["direction"] = rot.direction;

                itemEventComponent.events.Add(ev);
            }

            item.RemoveComponent(CId.ToRotate);

        }

    }
}
