/*
 * Base command for starting a boost. It clears the hint, deselects the current move origin and
 * enters the ActivatingBoost phase. Subclasses add their own steps: the companion-type variant
 * marks targets for the boost type, and the item-swap variant picks two random swappable cells as
 * input. SetBoostSelection records an index as boost input and also shows it as selected.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor
{
	public abstract class ActivateBoost : Command
	{
		[Inject] public IBoost boost { get; set; }
		[Inject] public IGamePhases phases { get; set; }
		[Inject] public SetSelectionSignal setSelection {get;set;}
		[Inject] public ResetHintSignal resetHint { get; set; }
		[Inject] public ICurrentMove move { get; set;}
		[Inject] public IUser user { get; set;}
		[Inject] public UpdateBoostsUISignal updateBoostUI {get;set;}
		
		public override void Execute()
		{
			resetHint.Dispatch();
			
			setSelection.Dispatch(move.origin, false);
			phases.Enter(PhaseType.ActivatingBoost);
		}
		
		protected void SetBoostSelection(int index)
		{
			boost.AddInput(index);
			setSelection.Dispatch(index, true);
		}
	}

	public class ActivateBoostCompanionType : ActivateBoost
	{
		[Inject]public BoostMarkCompanionTargetsSignal boostMmarkCompanionTargets {get;set;}
		
		public override void Execute ()
		{
			base.Execute ();
			boostMmarkCompanionTargets.Dispatch(boost.type);
		}
	}
	
	public class ActivateBoostWithoutInput : ActivateBoost
	{
		
	}
	
	public class ActivateItemSwapBoost : ActivateBoost
	{
		[Inject]public IBoard board {get;set;}
		[Inject] public IItemHelper itemHelper { get; set; }

		protected void Activate()
		{
			List<int> swappableItems = new List<int>();
			
			for(int i=0;i<board.count;i++)
			{
				if(itemHelper.IsSwappable(i)){
					swappableItems.Add(i);
				}
			}
			
			// With fewer than two swappable cells nothing is selected. The list holds each index
			// once, so after the shuffle its first two entries are two different random cells.
			if(swappableItems.Count >= 2)
			{
				swappableItems.Shuffle();
				SetBoostSelection(swappableItems[0]);
				SetBoostSelection(swappableItems[1]);
			}			
		}
	}
}
