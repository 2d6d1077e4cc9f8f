/*
 * Handles ToChangeType requests on items with a SpawnItemByChangeType component. A request made
 * while init is false only sets init. Each later request increments stepCount and queues a
 * ReverseSkill item event that carries the component itself. ToChangeType is then removed, so each
 * request counts once.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
    internal class ReverseSkillSpawnSystem : Hex4System
    {

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IRound round { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.ToChangeType };
        }

        protected override void Process(Entity item)
        {
            SpawnItemByChangeType spa = item.GetComponent<SpawnItemByChangeType>(CId.SpawnItemByChangeType);

            // When init starts false, three requests give a stepCount of 2 and two events.
            if (spa.init)
            {
                spa.stepCount++;
                ItemEvents itemEventComponent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

                var ev = new ItemEvents.Event { id = ItemEventId.ReverseSkill };
                ev.options["reverse_skill"] = spa;

                itemEventComponent.events.Add(ev);
            }

            spa.init = true;
            item.RemoveComponent(CId.ToChangeType);

        }

    }
}
