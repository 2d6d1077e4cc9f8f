using strange.extensions.command.impl;
using TorreDor.Boosts;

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
