/*
 * Bound to CheckToRefillBoostsSignal; its Execute has no body, so dispatching it changes nothing.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class CheckToRefillBoosts : Command 
	{
		
		[Inject]
		public IUser user{get;set;}

		[Inject]
		public UpdateBoostsUISignal updateBoostUI { get; set;}

		public override void Execute()
		{
		}
	}
}
