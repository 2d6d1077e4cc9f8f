/*
 * Tracks color sweeps: AddSweep records a ColorId, the counts are read-only except cascadeCount,
 * SetColors supplies the color list, and two methods return the next start and sweep colors.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public interface IColorSweeps
    {
        int sweepCount { get; }
        int colorCount { get; }
        int cascadeCount { get; set; }
        Entity origin { get; set; }

        void AddSweep(ColorId colorId);
        ColorId GetNextStartColor();
        ColorId GetNextSweepColor();
        void SetColors(IList<ColorId> colors);
    }
}
