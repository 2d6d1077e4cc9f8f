/*
 * After a swap, runs this companion's color solving while it is Activated or Running. The swap
 * target is checked for a combo first, then the origin. If a combo is found, an Activated
 * companion is dispatched for activation at that cell. The cell's color is then passed to the
 * color solver and remaining moves are decreased. If no combo is found, an Activated companion
 * falls back to Ready. A Running one is left alone.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	internal class PostSwapMatchoCompanion : PostSwapCompanion
	{
		[Inject] public ICurrentMove move { get; set; }
		[Inject] public FindCombosSignal findCombos { get; set; }
		[Inject] public IBoard board { get; set; }
		[Inject] public SolveColorsSignal solveColors { get; set; }

		[Inject] public ISettings settings { get; set; }
		[Inject] public ActivateCompanionSignal activateCompanion { get; set; }
		[Inject] public UpdateGameUISignal updateGameUI { get; set; }

		public override void Execute()
		{
			if ((companion.state != CompanionState.Running) && (companion.state != CompanionState.Activated))
			{
				return;
			}
			// Example: target 12 has no combo and origin 13 has one, so index is 13. If neither
			// has a combo, index is -1.
			int index = HasCombo(move.target) ? move.target : HasCombo(move.origin) ? move.origin : -1;
			if (index > -1)
			{
				if (companion.state == CompanionState.Activated)
				{
					activateCompanion.Dispatch(index);
				}
				// The color is read after activation is dispatched, and the comboing item must
				// carry ItemColor.
				ColorId colorID = board.GetItemAt(LayerId.Items, index).GetComponent<ItemColor>(CId.ItemColor).id;
				List<int> combo = new List<int>();
				// The color goes in a ReturnValue wrapper alongside an empty list, so the solver
				// can write results back into both.
				ReturnValue<ColorId> currentColorID = new ReturnValue<ColorId>{value = colorID};
				solveColors.Dispatch(currentColorID, combo);
				DecreaseRemainingMoves();
			}
			else if (companion.state == CompanionState.Activated)
			{
				companion.state = CompanionState.Ready;
				updateGameUI.Dispatch();
			}
		}

		/// <summary>
		/// Builds a combo search limited to the single given cell, passes false, and reports
		/// whether any combo came back.
		/// </summary>
		private bool HasCombo(int index)
		{
			List<Combo> combos = new List<Combo>();
			List<int> singleCombo = new List<int>();
			singleCombo.Add(index);
			findCombos.Dispatch(combos, singleCombo, false);
			return combos.Count > 0;
		}
	}
}
