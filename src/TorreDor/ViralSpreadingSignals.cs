/*
 * Declares spreading and climbing signals. Only the climbing signal carries an argument, a
 * ReturnValue<bool>.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class HandleViralSpreadingSignal : Signal
    {
    }

    public class HandleSpiderSpreadingSignal : Signal
    {
    }

    public class HandleClimbingSignal : Signal<ReturnValue<bool>>
    {
    }

    public class HandleSpawnClimberSignal : Signal
    {
    }
}
