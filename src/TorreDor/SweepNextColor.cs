/*
 * Runs one step of a color sweep: it takes the next queued color that currently has solvable
 * cells, hits those cells and their neighbors, enters item handling, shows a lightning effect from
 * the sweep origin and plays a sound that rises with the cascade count. When no queued color
 * remains, it hits the origin's own cell and clears the origin instead.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
    public class SweepNextColor : Command
    {
        [Inject] public IColorSweeps sweeps { get; set; }
        [Inject] public SolveColorsSignal solveColors { get; set; }
        [Inject] public ILevel level { get; set; }
        [Inject] public IAudioService audioService { get; set; }

        [Inject] public EnterHandleItemsSignal enterHandleItems { get; set; }

        [Inject] public HitAllLayersSignal hitAllLayers { get; set; }
        [Inject] public HitNeighborsSignal hitNeighbors { get; set; }
        [Inject] public ShowLightningBoltEffectSignal showLightningBoltEffectSignal { get; set; }
        [Inject] public FindSolvableColorsSignal findSolvableColors { get; set; }

        public override void Execute()
        {
            var splash = GetNextAvailableColor();

            if (splash == null)
            {
                int originIndex = sweeps.origin.GetComponent<BoardPosition>(CId.BoardPosition).index;
                hitAllLayers.Dispatch(originIndex, false);
                sweeps.origin = null;
                return;
            }

            foreach (var index in splash)
            {
                hitAllLayers.Dispatch(index, false);
            }

            hitNeighbors.Dispatch(splash, false);

            enterHandleItems.Dispatch();

            // currentColor is written by GetNextAvailableColor, so this effect must be shown after
            // that call.
            showLightningBoltEffectSignal.Dispatch(ItemEventId.Burst, sweeps.origin, splash, currentColor);

            // Cascade 0 plays Match, 1 to 3 their own cascade sounds, and 4 or more all share
            // Cascade4.
            switch(sweeps.cascadeCount)
            {
                case 0:  audioService.Play(AudioId.Match, true);    break;
                case 1:  audioService.Play(AudioId.Cascade1, true); break;
                case 2:  audioService.Play(AudioId.Cascade2, true); break;
                case 3:  audioService.Play(AudioId.Cascade3, true); break;
                default: audioService.Play(AudioId.Cascade4, true); break;
            }

            sweeps.cascadeCount++;
        }

        private ColorId currentColor;

        private List<int> GetNextAvailableColor()
        {
            var combo = new List<int>();

            // Null here ends the sweep in Execute.
            if (sweeps.colorCount == 0)
                return null;

            currentColor = sweeps.GetNextSweepColor();

            var solvableColors = new Dictionary<ColorId, IList<int>>();

            findSolvableColors.Dispatch(solvableColors, false);

            // A color with no solvable cells is skipped by recursing to the next queued one;
            // recursion stops only when colorCount is zero or a solvable color is found.
            if (!solvableColors.ContainsKey(currentColor))
            {
                return GetNextAvailableColor();
            }

            // Add all currently solvable items to the solution
            combo.AddRange(solvableColors[currentColor]);

            return combo;
        }
    }
}
