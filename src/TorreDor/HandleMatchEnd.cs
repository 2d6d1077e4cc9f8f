/*
 * Ends a round: it clears lastMatchAt, saves the user, stores the injected result on roundStats,
 * then dispatches end-of-round tracking and GameEndedSignal.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class HandleMatchEnd : Command
	{
		[Inject]
		public RoundStats.Result result{ get; set; }

		[Inject]
		public IRoundStats roundStats{ get; set; }

		[Inject]
		public TrackSignal track{ get; set; }

		[Inject]
		public IUser user{ get; set; }

		[Inject]
		public SaveUserSignal saveUser{ get; set; }

		[Inject]
		public GameEndedSignal gameEnded{ get; set; }

		[Inject]
		public ISettings settings{ get; set; }

		[Inject]
		public ILevelList levelList{ get; set; }

		[Inject]
		public IEnergy energy { get; set; }

		public override void Execute ()
		{
			user.lastMatchAt = 0;
			int maxEnergy = energy.maxEnergy;

			saveUser.Dispatch (true);
			// The result is set before the tracking and game-ended dispatches, so their handlers
			// can read it from roundStats.
			roundStats.result = result;
			track.Dispatch (TrackingCallId.EndOfRound);
			gameEnded.Dispatch ();
			
        }
	}
}
