/*
 * Readies the next player move. It resets the hint, counts possible moves over the whole board,
 * and when one or none exist asks for new ones before enabling input. If creation yields no moves,
 * the round is lost with NoMovePossible.
 */
using System.Collections.Generic;

using strange.extensions.command.impl;

namespace TorreDor
{
    public class PrepareMove : Command
    {
        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public HandleViralSpreadingSignal handleViralSpreading { get; set; }

        [Inject]
        public FindPossibleMovesSignal findPossibleMoves { get; set; }

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public InitInputSignal initInput { get; set; }

        [Inject]
        public CreatePossibleMovesSignal createPossibleMoves { get; set; }

        [Inject]
        public HandleLossSignal handleLoss { get; set; }

        [Inject]
        public ResetHintSignal resetHint { get; set; }

        public override void Execute()
        {
            resetHint.Dispatch();
            List<PossibleMove> possibleMoves = new List<PossibleMove>();
            findPossibleMoves.Dispatch(possibleMoves, board.allIndices, false);
            // Up to 1 possible move triggers creation. Two or more go straight to input.
            if (possibleMoves.Count <= 1)
            {
                // No moves requests 2 and one move requests 1. The stats tally which kind of
                // request was made, whether or not it succeeded.
                var amount = possibleMoves.Count == 0 ? 2 : 1;
                var resultValue = new ReturnValue<int>();
                createPossibleMoves.Dispatch(amount, resultValue);

                if (amount == 1)
                    roundStats.singleMovesCreated += 1;
                else
                    roundStats.doubleMovesCreated += 1;
                
                // The return skips InitInput, so input stays off after the loss.
                if (resultValue.value == 0)
                {
                    handleLoss.Dispatch(LossReasonId.NoMovePossible);
                    return;
                }
                initInput.Dispatch();
            }
            else
            {
                initInput.Dispatch();
            }
        }
    }
}
