/*
 * Declares signals for the start-button boosts. Tile clear and item swap each have activate,
 * handle and accept signals, while hailstorm, gem sort and companion type have only handle and
 * accept. Every Handle signal carries one int, and all the others are parameterless.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class ActivateTileClearBoostSignal : Signal
    {
    }

    public class HandleTileClearBoostSignal : Signal<int>
    {
    }

    public class AcceptTileClearBoostSignal : Signal
    {
    }

    public class AcceptHailstormBoostSignal : Signal
    {
    }

    public class HandleHailstormBoostSignal : Signal<int>
    {
    }

    public class ActivateItemSwapBoostSignal : Signal
    {
    }

    public class HandleItemSwapBoostSignal : Signal<int>
    {
    }

    public class AcceptItemSwapBoostSignal : Signal
    {
    }

    public class HandleGemSortBoostSignal : Signal<int>
    {
    }

    public class AcceptGemSortBoostSignal : Signal
    {
    }

    public class HandleCompanionTypeBoostSignal : Signal<int>
    {
    }

    public class AcceptCompanionTypeBoostSignal : Signal
    {
    }
}
