/*
 * Prepares a color sweep: the next start color comes first, followed by each color from
 * colors.GetColorIds(ColorId.Color0) in order without repeats, so start Color2 with ids Color0,
 * Color1, Color2 gives Color2, Color0, Color1. A ColorId.None start is dropped, and cascadeCount
 * is reset so SweepNextColor's sounds begin again at Match.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class StartNextSweep : Command
    {
        [Inject] public IColorSweeps colorSweeps { get; set; }
        [Inject] public ILevel level { get; set; }
        [Inject] public IColors colors { get; set; }

        public override void Execute()
        {
            var startColor = colorSweeps.GetNextStartColor();
            var colorOrder = GetColorOrder(startColor);

            colorSweeps.SetColors(colorOrder);
            colorSweeps.cascadeCount = 0;
        }

        private List<ColorId> GetColorOrder(ColorId startColor)
        {
            var colorOrder = new List<ColorId>();

            if (startColor != ColorId.None) 
                colorOrder.Add(startColor);

            foreach(var color in colors.GetColorIds(ColorId.Color0))
            {
                if(!colorOrder.Contains(color))
                    colorOrder.Add(color);
            }

            return colorOrder;
        }
    }
}
