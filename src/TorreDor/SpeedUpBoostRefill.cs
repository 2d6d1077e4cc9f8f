/*
 * Receives a boost type, a speed-up time in seconds, the user and a save signal, but its Execute
 * is empty, so dispatching it has no effect.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class SpeedUpBoostRefill : Command 
	{
        [Inject]
        public BoostType boostType { get; set; }

        [Inject]
        public int SpeedUpTimeInSeconds { get; set; }
  
        [Inject]
        public IUser user { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		public override void Execute()
        {
		}
	}
}
