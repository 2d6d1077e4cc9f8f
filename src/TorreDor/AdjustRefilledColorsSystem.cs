/*
 * Re-rolls the color of refilled board items from the round's random color source. Items pinned by
 * tutorial or no-change markers keep their color, and every processed entity has its Refilled
 * marker cleared.
 */
using Entitas;

namespace TorreDor
{
    public class AdjustRefilledColorsSystem : Hex4System
    {
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public IRound round { get; set; }
        [Inject]
        public ITutorial tutorial { get; set; }
        [Inject]
        public IColors colors { get; set; }

        protected override int[] GetTypeIds()
        {
            return new int[1] { CId.Refilled };
        }

        protected override void Process(Entity item)
        {
            if (item.HasComponents(CId.ItemColor, CId.BoardPosition) && !item.HasComponent(CId.TutorialColor) && !item.HasComponent(CId.NoChangeColor))
            {
                ColorId id = item.GetComponent<ItemColor>(CId.ItemColor).id;
                ColorId randomColor = round.GetRandomColor(false);
                // The view update is requested only when the drawn color differs, so an unchanged
                // color causes no redraw.
                if (id != randomColor)
                {
                    item.GetComponent<ItemColor>(CId.ItemColor).id = randomColor;
                    item.EnsureComponent(CId.UpdateViewColor);
                }
            }
            // Removed outside the check, so excluded items are cleared too and are not processed
            // again.
            item.RemoveComponent(CId.Refilled);
        }
    }
}
