/*
 * Treats giving up as a lost match by forwarding Lost to HandleMatchEndSignal.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class HandleGiveUp : Command 
	{

		[Inject]
		public HandleMatchEndSignal handleMatchEnd{get;set;}

		public override void Execute()
		{
			handleMatchEnd.Dispatch (RoundStats.Result.Lost);
		}
	}
}
