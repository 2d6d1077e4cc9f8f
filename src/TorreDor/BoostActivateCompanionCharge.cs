/*
 * When the companion should charge, it is filled by its required charge and marked Ready;
 * otherwise nothing changes.
 */
using UnityEngine;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class BoostActivateCompanionCharge : Command
	{
		[Inject]public ICompanion companion {get;set;}
		[Inject]public EnterReceivingInputSignal enterReceivingInput {get;set;}
		
		public override void Execute ()
		{
			if(companion.ShouldCharge())
			{
				companion.Charge(companion.requiredCharge);
				companion.state = CompanionState.Ready;
			}
		}
	}
}
