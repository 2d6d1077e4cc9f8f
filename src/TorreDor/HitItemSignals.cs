/*
 * Declares hit signals, each ending with a bool, except SolveColorsSignal, which passes a
 * ReturnValue<ColorId> and an int list instead.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class HitNeighborsSignal : Signal<IList<int>, bool>
    {
    }

    public class HitAllLayersSignal : Signal<int, bool>
    {
    }

    public class HitItemSignal : Signal<Entity, bool>
    {
    }

    public class HitCollateralSignal : Signal<int, bool>
    {
    }

    public class SolveColorsSignal : Signal<ReturnValue<ColorId>, List<int>>
    {
    }

    public class HitBossSignal : Signal<IList<int>, int, bool>
    {
    }
}
