/*
 * Sweeps the whole board. Every cell receives a collateral hit, then the boss is hit with all
 * cells and the number of colored items found, and a Triggered event is queued after a fixed
 * delay. A stone bomb then rearms and returns. Any other item registers one objective, gains a
 * Charge marker, and is scored, removed while keeping its view, and dissolved.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
    public class ColorSweepingSystem : ColorHandlingSystem
    {
        private const float DELAY = 0.8f;

        [Inject]
        public IColorSweeps colorSweeps { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }

        [Inject]
        public DissolveItemSignal dissolveItem { get; set; }

        [Inject]
        public HitCollateralSignal hitCollateral { get; set; }

        [Inject]
        public HitBossSignal hitBoss { get; set; }

        [Inject]
        public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        protected override int[] GetTypeIds()
        {
            return new int[3] { CId.BoardPosition, CId.ColorSweeping, CId.Activated };
        }

        protected override void Process(Entity item)
        {
            item.RemoveComponent(CId.ColorSweeping);
            int itemCount = 0;
            // The count covers only Items-layer entities that have an ItemColor, and it is taken
            // in the same loop that dispatches the hits.
            foreach (int allIndex in board.allIndices)
            {
                hitCollateral.Dispatch(allIndex, false);
                var cellItem = board.GetItemAt(LayerId.Items, allIndex);
                if (cellItem.HasComponent(CId.ItemColor))
                {
                    itemCount++;
                }
            }
            hitBoss.Dispatch(board.allIndices, itemCount, true);
            AddItemEven(item, ItemEventId.Triggered, DELAY);
            if (itemHelper.IsStoneBomb(item))
            {
                item.EnsureComponent(CId.ColorSweeping);
                item.RemoveComponent(CId.Activated);
                ItemType itemType = item.GetComponent<ItemType>(CId.ItemType);
                objectives.AddType(itemType.id);
                // The early return skips scoring and dissolving, so the stone bomb stays on the
                // board.
                return;
            }
            item.EnsureComponent<RegisterObjective>(CId.RegisterObjective).amount = 1;
            // Charge is one of the two components ChargingCompanionSystem matches, alongside
            // Charging.
            item.EnsureComponent(CId.Charge);
            item.EnsureComponent<ToBeScored>(CId.ToBeScored);
            removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options
            {
                removeView = false,
                spawnItem = false
            });
            dissolveItem.Dispatch(item);
        }

        /// <summary>
        /// Creates an event with the given id and delay, appends it to the entity's ItemEvents
        /// (created if missing), and returns it.
        /// </summary>
        private ItemEvents.Event AddItemEven(Entity item, ItemEventId id, float delay = 0f)
        {
            ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event itemEvent = new ItemEvents.Event
            {
                id = id
            };
            itemEvent.delay = delay;
            itemEvents.events.Add(itemEvent);
            return itemEvent;
        }
    }
}
