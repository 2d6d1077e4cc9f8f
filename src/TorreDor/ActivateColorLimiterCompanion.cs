/*
 * Takes the tapped item's color and lets SolveColorsSignal settle the final color and the affected
 * cells. That color is then excluded from the round for a set number of moves. The companion stays
 * Running while remainingMoves counts down. MoveEndColorLimiterCompanion lifts the exclusion once
 * the count reaches zero, after the base move-end step has switched the state to Charging.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using TorreDor;

namespace TorreDor
{
	public class ActivateColorLimiterCompanion : ActivateCompanion
    {
		[Inject]
        public SolveColorsSignal solveColors { get; set; }
        [Inject]
        public ISettings settings { get; set; }
        [Inject]
        public ShowLightningBoltEffectSignal showLightningBoltEffectSignal {  get;  set; }

        public override void Execute()
        {
            if (HasColor(activatedIndex))
            {
                skillType = CompanionTypeId.ColorLimiter;

                var chosenItem = board.GetItemAt(LayerId.Items, activatedIndex);

                var collectColor = chosenItem.GetComponent<ItemColor>(CId.ItemColor).id;
                var indices = new List<int>();

                var returnValue = new ReturnValue<ColorId> { value = collectColor };
                solveColors.Dispatch(returnValue, indices);

                // The signal handler can replace the color through returnValue, so the value read
                // back here is the one that gets excluded.
                collectColor = returnValue.value;
                // One less than the setting: a setting of 3 leaves 2.
                companion.remainingMoves = settings.colorLimiterCompanionMovesActive - 1;
                round.AddExcludesColor(collectColor);
                companion.currentColor = collectColor;
                showLightningBoltEffectSignal.Dispatch(ItemEventId.ElectricBolt,chosenItem,indices, collectColor);

                ActivatedCompanion();
                EnterHandleItemsPhase();

                // Set after ActivatedCompanion, which calls companion.Reset().
                companion.state = CompanionState.Running;
            }
        }

    }

    internal class MoveEndColorLimiterCompanion : MoveEndCompanion
    {
        [Inject]
        public IRound round { get; set; }
        public override void Execute()
        {
            base.Execute();
            // The currentColor check makes the exclusion come off once, even though remainingMoves
            // stays at 0 on later moves.
            if (companion.remainingMoves == 0 && companion.currentColor != ColorId.None)
            {
                round.RemoveExcludeColor(companion.currentColor);
                companion.currentColor = ColorId.None;
            }
        }
    }
}
