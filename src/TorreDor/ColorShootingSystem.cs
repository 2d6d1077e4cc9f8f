/*
 * Fires a color bullet. It hits every layer at its own cell, queues an Activated event, and asks
 * the spawn signal to act on cells of its activation color using mode "s". It then marks itself
 * for destruction and plays the rain-bullet sound.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public class ColorShootingSystem : ColorHandlingSystem
    {
        [Inject]
        public SpawnItemOnColorsSignal spawnItemOnColors { get; set; }
        [Inject]
        public ISettings settings { get; set; }
        [Inject]
        public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }
        [Inject]
        public IItemFactory itemFactory { get; set; }

        protected override int[] GetTypeIds()
        {
            return new int[3] { CId.BoardPosition, CId.ColorShooting, CId.Activated };
        }

        protected override void Process(Entity item)
        {
            int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
            ColorId colorId = GetColorId(item);
            HitItem(item);
            item.RemoveComponent(CId.ColorShooting);
            ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event activatedEvent = new ItemEvents.Event
            {
                id = ItemEventId.Activated
            };
            itemEvents.events.Add(activatedEvent);

            List<int> indices = new List<int>();
            ReturnValue<ColorId> returnValue = new ReturnValue<ColorId>
            {
                value = colorId
            };
            // Apart from the sound, the mode string is the only difference from
            // ColorExplodingSystem, which passes "b".
            spawnItemOnColors.Dispatch(returnValue, "s", indices, index);
            item.EnsureComponent<Damage>(CId.Damage).destroy = true;
            item.AddComponent<PlaySound>(CId.PlaySound).audioId = AudioId.Rainbullet;
        }
    }
}
