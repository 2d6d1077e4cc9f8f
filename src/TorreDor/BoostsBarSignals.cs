/*
 * Declares boost-bar signals: three parameterless ones, and ShowBoostsBarSignal, which passes its
 * listeners one bool.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class ActivateBoostWithoutInputSignal : Signal { }

    public class ActivateBoostCompanionTypeSignal : Signal { }

    public class ResetBoostSelectionSignal : Signal { }

    public class ShowBoostsBarSignal : Signal<bool>
    {
    }
}
