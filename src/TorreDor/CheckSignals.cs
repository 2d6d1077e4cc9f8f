/*
 * Declares check signals. The possible-moves check hands its listeners a ReturnValue<bool>
 * together with a list of PossibleMove.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class CheckClimberColorsSignal : Signal<List<int>>
    {
    }

    public class CheckForViralSpreadingSignal : Signal
    {
    }

    public class CheckCreatePossibleMovesSignal : Signal<ReturnValue<bool>, List<PossibleMove>>
    {
    }
}
