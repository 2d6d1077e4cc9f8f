/*
 * Handles entities marked Converted; its processing reads the ConverterType component and changes
 * nothing on the entity.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
    public class ConverterSystem : Hex4System
    {
        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public IColors colors { get; set; }

        [Inject]
        public ITimeTicker timeTicker { get; set; }

        protected override int[] GetTypeIds()
        {
            return new int[1] { CId.Converted };
        }

        protected override void Process(Entity item)
        {
            item.GetComponent<ConverterType>(CId.ConverterType);
        }
    }
}
