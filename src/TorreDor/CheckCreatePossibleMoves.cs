/*
 * Decides whether guaranteed moves should be created. The answer is yes only when the round flag
 * asks for it, no found move yields a combo of three or more items, and the two-item combos found
 * do not involve two different special cells. HasSpecial decides which end of a move counts as the
 * special one.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class CheckCreatePossibleMoves : Command
	{
		[Inject]
		public ReturnValue<bool> shouldCreatePossibleMoves { get; set; }

		[Inject]
		public List<PossibleMove> possibleMoves { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IBoard board { get; set; }

		public override void Execute()
		{
			var hasNormalCombo = HasNormalCombo(possibleMoves);
			var hasSeveralSpecials = HasSeveralSpecials(possibleMoves);
			shouldCreatePossibleMoves.value = round.createPossibleMove && !hasSeveralSpecials && !hasNormalCombo;
		}

		/// <summary>
		/// Returns true as soon as any move would yield a combo of more than two items; an empty
		/// move list gives false.
		/// </summary>
		private bool HasNormalCombo(List<PossibleMove> possibleMoves)
		{
			var hasNormalCombo = false;
			for (int i = 0; i < possibleMoves.Count; i++)
			{
				var possibleMove = possibleMoves[i];
				for (int j = 0; j < possibleMove.resultingCombos.Count; j++)
				{
					if (possibleMove.resultingCombos[j].items.Count > 2)
					{
						hasNormalCombo = true;
						break;
					}
				}
				if (hasNormalCombo)
				{
					break;
				}
			}
			return hasNormalCombo;
		}

		/// <summary>
		/// Looks only at two-item combos and takes the swap end that carries AlwaysSwappable, or
		/// else the target. It compares that cell with the first one seen, so specials at 12 and 12
		/// give false, while 12 and 30 give true.
		/// </summary>
		private bool HasSeveralSpecials(List<PossibleMove> possibleMoves)
		{
			var hasSeveralSpecials = false;
			var firstIndex = -1;
			for (int i = 0; i < possibleMoves.Count; i++)
			{
				var possibleMove = possibleMoves[i];
				for (int j = 0; j < possibleMove.resultingCombos.Count; j++)
				{
					if (possibleMove.resultingCombos[j].items.Count == 2)
					{
						var index = HasSpecial(possibleMove.move.origin) ? possibleMove.move.origin : possibleMove.move.target;
						if (firstIndex < 0)
						{
							firstIndex = index;
						}
						else if (index != firstIndex)
						{
							hasSeveralSpecials = true;
							break;
						}
					}
				}
				if (hasSeveralSpecials)
				{
					break;
				}
			}
			return hasSeveralSpecials;
		}

		private bool HasSpecial(int index)
		{
			return board.GetItemAt(LayerId.Items, index).HasComponent(CId.AlwaysSwappable);
		}
	}
}
