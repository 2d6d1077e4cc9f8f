using strange.extensions.command.impl;

namespace TorreDor {

    public class AddMoves : Command
    {
        [Inject]
        public int movesAmount { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public PrepareNextMoveSignal prepareNextMove { get; set; }

        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }

        [Inject]
        public IViralSpread viralSpread { set; get; }

        [Inject]
        public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }

        [Inject]
        public ICompanion companion { get; set; }

        public override void Execute()
        {
            round.maxMoves += movesAmount;

            // after receiving extra moves it can happen that this turn, the last turn, is over already
            // if there are no more items that need to fall, so we need to check this here again
            // otherwise state would be ReceivingInput and player can never make a move anymore
            // we also need to make sure game is still running
            if (round.moves < round.maxMoves)
            {
                round.gameMode = GameMode.Running;

                if (phases.currentType == PhaseType.Pausing)
                {
                    // if phase was Pausing insted of ReceivingInput the move was extra
                    // instead we set the paused phase to the normal phase we want 
                    round.pausedPhase = PhaseType.ReceivingInput;
                }
                else
                {
                    viralSpread.isSpreading = false;
                    prepareNextMove.Dispatch();
                }
            }

			updateGameUI.Dispatch();

            int remainingMoves = round.maxMoves > 0 ? round.maxMoves - round.moves : -1;
            if (remainingMoves > 5 || remainingMoves <= 0)
            {
                if (companion.state == CompanionState.Ready)
                    setCompanionCharacterAnimation.Dispatch("skill", true);
                else
                    setCompanionCharacterAnimation.Dispatch("idle", true);
            }
        }
    }
}
