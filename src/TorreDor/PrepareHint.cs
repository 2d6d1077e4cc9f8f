/*
 * Finds the possible moves on the whole board, picks one as the hint and queues Hint events on its
 * origin and target items. The items are recorded in the shared hint so ResetHint can undo them.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
	public class PrepareHint : Command {
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IHint hint { get; set; }

		[Inject]
		public IFindPossibleMovesHelper findPossibleMoves { get; set; }

		[Inject]
		public ILevel level { get; set; }

		public override void Execute() {
			// Stops if items are still hinted from an earlier call; ResetHint empties that list.
			if ( !Log.AssertWarning(hint.hintedItems.Count == 0, "PrepareHint called when hint was already active") ) {
				return;
			}

			if (!round.showHint) {
				return;
			}

			IList<PossibleMove> moves = new List<PossibleMove>();
			findPossibleMoves.Execute(moves, board.allIndices, false, true);

			var bestMove = GetBestMove(moves);
			if (bestMove != null) {
				hint.suggestedMove = bestMove;

				AddHintAnimation(bestMove.move.origin);
				AddHintAnimation(bestMove.move.target);
			}
		}

		void AddHintAnimation(int index) {
			var item = board.GetItemAt(LayerId.Items, index);
			var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

			// Levels above 24 wait 5 before the hint plays; other levels wait 3.
			var delay = (level.levelNum > 24) ? 5f : 3f;
			var ev = new ItemEvents.Event{ id = ItemEventId.Hint , delay = delay};

			itemEvents.events.Add(ev);
			hint.hintedItems.Add(item);
		}

		/// <summary>
		/// Returns the first always-swappable move. Otherwise it returns the move whose combos hold
		/// the most items, keeping the earliest on ties. Moves with no combo items are never
		/// picked, so an empty list yields null and no hint.
		/// </summary>
		static PossibleMove GetBestMove(IList<PossibleMove> moves) {
			int maxItems = 0;
			PossibleMove bestMove = null;

			for (int i = 0; i < moves.Count; i++) {
				PossibleMove move = moves[i];

				if (move.isAlwaysSwappable) {
					return move;
				}
			}

			for (int i = 0; i < moves.Count; i++) {
				PossibleMove move = moves[i];

				int amountItems = 0;
				for (int j = 0; j < move.resultingCombos.Count; j++) {
					var combo = move.resultingCombos[j];
					amountItems += combo.items.Count;
				}
				if (amountItems > maxItems) {
					bestMove = move;
					maxItems = amountItems;
				}
			}
			return bestMove;
		}

	}
}
