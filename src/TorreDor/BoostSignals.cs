/*
 * Declares the Strange signals for board boosts, grouped by effect: activate, replace, dissolve,
 * colour change, instant move, remove and move. All but two carry a single int.
 * BoostCompanionChargeSignal carries nothing, and BoostInstaBombSignal passes a ReturnValue<bool>
 * after the int. Many classes share the same Signal<int> shape, so only the class type tells them
 * apart when they are injected or bound to listeners. Renaming or merging classes therefore
 * changes which handlers receive a dispatch.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    // Activate Boost Signals
    public class BoostActivateLineSignal : Signal<int> { }

    public class BoostActivateBombSignal : Signal<int> { }

    public class BoostActivateCannonRSignal : Signal<int> { }

    public class BoostActivateCrossLineSignal : Signal<int> { }

    public class BoostActivateDoubleBombSignal : Signal<int> { }

    public class BoostActivateForceBombSignal : Signal<int> { }

    public class BoostActivateForceRowBulletSignal : Signal<int> { }

    // Replace Booster Signals

    public class BoostReplaceBombSignal : Signal<int> { }

    /// <summary>
    /// The replace signals have the same shape as the activate ones, so a listener method written
    /// for one can be added to the other without a compile error.
    /// </summary>
    public class BoostReplaceBombRSSignal : Signal<int> { }

    public class BoostReplaceClimberSignal : Signal<int> { }

    public class BoostReplaceCrossLineSignal : Signal<int> { }

    public class BoostReplaceDoubleBombSignal : Signal<int> { }

    public class BoostReplaceLineSignal : Signal<int> { }

    public class BoostReplaceLineRSSignal : Signal<int> { }

    public class BoostReplaceLineSSignal : Signal<int> { }

    public class BoostReplaceRainBombSignal : Signal<int> { }

    public class BoostReplaceRainBombRSignal : Signal<int> { }

    public class BoostReplaceTriLineSignal : Signal<int> { }

    // Dissolve Booster Signals

    public class BoostDissolveDirtSignal : Signal<int> { }

    public class BoostDissolveViralSignal : Signal<int> { }

    public class BoostActivateCannonSignal : Signal<int> { }

    public class BoostDissolveCageSignal : Signal<int> { }

    public class BoostActivateAllBombSignal : Signal<int> { }

    // Change Color Boost Signals

    public class BoostChangeAllColorSignal : Signal<int> { }

    /// <summary>
    /// Unlike its neighbours this signal has no arguments, so its listeners must be parameterless
    /// actions.
    /// </summary>
    public class BoostCompanionChargeSignal : Signal { }

    public class BoostChangeColorSignal : Signal<int> { }

    // Instant Move Boost Signals
    public class BoostInstaBombSignal : Signal<int, ReturnValue<bool>> { }

    // Remove Boosts:
    public class BoostActivateBombClassicSignal : Signal<int> { }

    /// <summary>
    /// The remove and move boosts below are likewise separate Signal&lt;int&gt; types, each with
    /// its own injection binding.
    /// </summary>
    public class BoostActivateStarDroidSignal : Signal<int> { }

    public class BoostActivateColorCollectSignal : Signal<int> { }

    public class BoostActivateMagnetoSignal : Signal<int> { }

    // Move Boosts:
    public class BoostActivateColumnBursterSignal : Signal<int> { }

    public class BoostActivateRowBursterSignal : Signal<int> { }

    public class BoostActivateColorLimiterSignal : Signal<int> { }

    public class BoostActivateSnakeSignal : Signal<int> { }

    public class BoostActivateMatchoSignal : Signal<int> { }
}
