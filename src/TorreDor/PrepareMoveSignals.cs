/*
 * Declares five parameterless signals for move preparation, sweeping and adding touches, so their
 * listeners are plain actions.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class PrepareNextMoveSignal : Signal
    {
    }

    public class PrepareMoveSignal : Signal
    {
    }

    public class StartNextSweepSignal : Signal { }

    public class SweepNextColorSignal : Signal { }

    public class AddTouchesSignal : Signal
    {
    }
}
