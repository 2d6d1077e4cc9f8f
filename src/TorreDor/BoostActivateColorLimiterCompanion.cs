/*
 * Acts only on a coloured cell. Its colour goes through SolveColors, which may replace the colour
 * and fill the target list. The resulting colour is excluded for the round and stored as the
 * companion's current colour. The companion then runs for its active move count minus one, with
 * its state set after the handle-items phase has been entered.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BoostActivateColorLimiterCompanion : BoostActivateCompanion
	{
		[Inject]public SolveColorsSignal solveColors {get;set;}
		[Inject]public ISettings settings {get;set;}
		[Inject]public ShowLightningBoltEffectSignal showLightningBoltEffectSignal {get;set;}
		
		public override void Execute ()
		{
			
			if(HasColor(activatedIndex))
			{
				Entity target = board.GetItemAt(LayerId.Items, activatedIndex);
				ColorId targetColor = target.GetComponent<ItemColor>(CId.ItemColor).id;
				List<int> targets = new List<int>();
				ReturnValue<ColorId> convertedColor = new ReturnValue<ColorId>(){value = targetColor};
				solveColors.Dispatch(convertedColor, targets);
				targetColor = convertedColor.value;
				// A setting of 3 leaves remainingMoves at 2.
				companion.remainingMoves = settings.colorLimiterCompanionMovesActive-1;
				
				round.AddExcludesColor(targetColor);
				companion.currentColor = targetColor;
				showLightningBoltEffectSignal.Dispatch(ItemEventId.ElectricBolt, target, targets, targetColor);

				ActivatedCompanion();
				EnterHandleItemsPhase();
				companion.state = CompanionState.Running;
			}
		}
	}
}
