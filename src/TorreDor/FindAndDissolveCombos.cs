/*
 * Runs one step of the post-move resolution loop and decides which phase to signal next. It runs
 * the recycler first, then gathers combos over all indices, activated items and droppable items.
 * Combos take priority and count as a cascade, pending items come next, and only a quiet board
 * advances through the round flags. After a user drag a quiet board first checks climbing, then
 * runs the pipe-move phase, then a countdown-bomb pass, and finally the end-of-move signal.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor {
	public class FindAndDissolveCombos : Command {
		[Inject]
        public bool alwaysHandleItems { get; set; }

        [Inject]
        public HandleDroppingSignal handleDropping { get; set; }

        [Inject]
        public FindCombosSignal findCombos { get; set; }

        [Inject]
        public FindActivatedSignal findActivated { get; set; }

        [Inject]
        public ProcessCombosSignal processCombos { get; set; }

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public HandleEndOfMoveSignal handleEndOfMove { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public RecycleSystem recycler { get; set; }

        [Inject]
        public EnterHandleItemsSignal enterHandleItems {get;set;}

		[Inject]
		public HandleClimbingSignal handleClimbing { get; set; }

        [Inject]
        public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }

        [Inject]
        public ICompanion companion { get; set; }

		[Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }

		[Inject]
        public ComboSignal comboSignal { get; set; }

        [Inject]
        public IClimber climber {get;set;}

        [Inject]
        public IRound round {get;set;}

        [Inject]
        public EnterSwitcherSystemSignal enterSwitchSystem {get;set;}

        [Inject]
        public UpdatePipeMoveSignal updatePipeMove {get; set;}

        public override void Execute() {
			recycler.Execute();

			// Find combos
			var combos = new List<Combo>();
			findCombos.Dispatch(combos, board.allIndices, false);

			// Find stuff to dissolve
			var activatedItems = new List<Entity>();
			findActivated.Dispatch(activatedItems);

			// Handle droppable items
            var handleItems = new List<Entity>();
            handleDropping.Dispatch(handleItems);

			// Combo data for passive skills is reset on every step and then refilled from this
			// step's combos only.
			passiveSkillDataPerRound_Game.ResetAtCombo();
            if (combos.Count > 0) {
                // amountCascades rises once per step that finds combos, so each further step with
                // combos passes a higher count to comboSignal.
                ++roundStats.amountCascades;
                foreach (var combo in combos)
                    passiveSkillDataPerRound_Game.UpdateCombo(combo);

				comboSignal.Dispatch(roundStats.amountCascades);
				
                processCombos.Dispatch(combos);
                if (companion.currentState != "aseru") setCompanionCharacterAnimation.Dispatch("combo", true);
            } else if (activatedItems.Count > 0 || handleItems.Count > 0 || alwaysHandleItems) {
                    enterHandleItems.Dispatch();
            } else {
				// handleClimbing fills this only during a user drag; otherwise climbing is treated
				// as not happening.
				var isClimbing = new ReturnValue<bool>();
				if (round.isUserDrag){
					handleClimbing.Dispatch(isClimbing);
					CheckTopClimbers();
				} else {
					isClimbing.value = false;
				}

				
				if (isClimbing.value){
                	enterHandleItems.Dispatch();
				} else if (round.isUserDrag) {
					// Clearing isUserDrag and setting isPipeMove means the next quiet step takes
					// the pipe branch instead of repeating this one.
					round.isUserDrag = false;

					updatePipeMove.Dispatch();
                	enterSwitchSystem.Dispatch();

					round.isPipeMove = true;
				} else if (round.isPipeMove) {
					round.isPipeMove = false;
					
					// Marking the remaining bombs Activated lets a later FindActivated pass pick
					// them up.
					HandleCountDownBomb();

					enterHandleItems.Dispatch();
				} else {
					// Reached only when neither a drag nor a pipe phase is pending, so the move is
					// finished.
					handleEndOfMove.Dispatch();
                       
                    if (companion.currentState != "aseru") {
                        if (companion.state == CompanionState.Ready) {
                        	setCompanionCharacterAnimation.Dispatch("skill", true);
                        } else {
                        	setCompanionCharacterAnimation.Dispatch("idle", true);
                        }
                    }
                }
			}
        }

		private void HandleCountDownBomb() {
            // handle countdownbombs still on board
			var items = board.FindItemsWithComponent(LayerId.Items, CId.CountDownRoundEndBomb);
			foreach (var item in items){
				item.EnsureComponent<Activated>(CId.Activated);
			}
		}

		/// <summary>
		/// Keeps only the top climbers that still have a BoardPosition; the copy is needed because
		/// the same list is cleared and refilled.
		/// </summary>
		private void CheckTopClimbers() {
			if (climber.climbersReachedTop.Count > 0) {
				var oldClimberList = new List<Entity>(climber.climbersReachedTop);
				climber.climbersReachedTop.Clear();
				for (int i = 0; i < oldClimberList.Count; ++i) {
					var item = oldClimberList[i];
					if (item.HasComponent(CId.BoardPosition)) {
						climber.climbersReachedTop.Add(item);
					}
				}
			}
		}
	}
}
