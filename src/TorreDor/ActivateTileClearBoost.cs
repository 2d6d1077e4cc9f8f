/*
 * Starts the tile-clear boost like any boost, then dispatches the signal that marks companion
 * targets for this boost type.
 */
using UnityEngine;

namespace TorreDor
{
	public class ActivateTileClearBoost : ActivateBoost
	{
		[Inject]public IBoard board {get;set;}
		[Inject]public BoostMarkCompanionTargetsSignal boostMmarkCompanionTargets {get;set;}
		
		public override void Execute ()
		{
			base.Execute ();
			boostMmarkCompanionTargets.Dispatch(boost.type);
		}
	}
}
