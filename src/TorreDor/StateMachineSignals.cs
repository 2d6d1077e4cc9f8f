/*
 * Declares the signals of the turn state machine. They cover receiving input, switching, pipe
 * moves, rendering, turn end, hit messages, refilling, auto-merge, swapping, scoring, item
 * handling and clean-up. None of them carries an argument, so any data a listener needs must come
 * from somewhere other than the dispatch itself.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class EnterReceivingInputSignal : Signal
    {
    }

    public class EnterSwitcherSystemSignal : Signal { }

    public class UpdatePipeMoveSignal : Signal { }

    public class EnterRenderResultSignal : Signal { }

    public class TurnEndSignal : Signal { }

    public class HideHitMessageSignal : Signal
    {
    }

    public class EnterPrepareTurnSignal : Signal { }

    public class HandleRefillingSignal : Signal
    {
    }

    public class RefillDropItemsSignal : Signal { }

    public class EnterRenderRefillingSignal : Signal { }

    public class EnterAutoMergeSignal : Signal { }

    public class CheckSwappingSignal : Signal { }

    public class EnterScoringSignal : Signal { }

    public class EnterHandleItemsSignal : Signal { }

    public class EnterCleanUpSignal : Signal { }
}
