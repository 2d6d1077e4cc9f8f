/*
 * Declares end-of-move, win, loss and last-hurrah signals. The winning-condition and hitpoint
 * checks carry ReturnValue<bool> and ReturnValue<int>, the round-stats update carries a bool, and
 * the loss signal carries a LossReasonId.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class CheckWinningConditionsSignal : Signal<ReturnValue<bool>> { }

    public class CalculateObjectiveHitpointsSignal : Signal<ReturnValue<int>> { }

    public class AddScoreTextsSignal : Signal { }

    public class UpdateRoundStatsSignal : Signal<bool>
    {
    }

    public class HandleEndOfMoveSignal : Signal
    {
    }

    public class HandleWinSignal : Signal
    {
    }

    public class HandleLossSignal : Signal<LossReasonId>
    {
    }

    public class HandleLastHurrahFinishedSignal : Signal
    {
    }

    public class LastHurrahHandleItemPlacingSignal : Signal
    {
    }

    public class HandleLastHurrahPhaseSignal : Signal
    {
    }
}
