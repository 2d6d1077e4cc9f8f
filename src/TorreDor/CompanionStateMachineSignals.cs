/*
 * Declares the signals for the companion state machine. These are activation with an int,
 * parameterless steps for colour, targets, swaps and move end, a BoostType-marking variant, and
 * character display signals.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class ActivateCompanionSignal : Signal<int>
    {
    }

    public class SetNewCompanionColorSignal : Signal
    {
    }

    public class MarkCompanionTargetsSignal : Signal
    {
    }

    public class BoostMarkCompanionTargetsSignal : Signal<BoostType>
    {
    }

    public class ResetCompanionTargetsSignal : Signal
    {
    }

    public class PostSwapCompanionSignal : Signal
    {
    }

    public class BoostPostSwapCompanionSignal : Signal
    {
    }

    public class MoveEndCompanionSignal : Signal
    {
    }

    /// <summary>
    /// Listeners get a position, a float and an Action, and the signal only passes the Action along
    /// without invoking it.
    /// </summary>
    public class ShowCompanionCharacterSignal : Signal<CharacterPosition, float, System.Action>
    {
    }

    public class SetCompanionCharacterStateSignal : Signal<CharacterState, bool>
    {
    }

    public class SetCompanionCharacterAnimationSignal : Signal<string, bool>
    {
    }
}
