/*
 * Runs when the app returns from the background. It turns off automatic UI transitions, pauses the
 * game, and starts a user sync and a config sync. Whichever sync callback runs second turns
 * transitions back on and resumes the game.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class AwakeFromBackground : Command
	{

		[Inject]
		public IUIFlow uiFlow { get; set;}
		[Inject]
		public SyncUserSignal syncUser { get; set;}
		[Inject]
		public SyncConfigSignal syncConfig { get; set;}
		[Inject]
		public PauseGameSignal pauseGame { get; set;}
		[Inject]
		public ResumeGameSignal resumeGame { get; set;}

		public override void Execute ()
		{
			uiFlow.autoTransitionsEnabled = false;
			pauseGame.Dispatch();
			// Each flag is set by one callback and read by the other. The first callback to run
			// only records that it finished, so the resume happens once, after both have run.
			bool syncUserSuccess = false;
			bool syncConfigSuccess = false;
			ResumeGameSignal resumeGame_ = resumeGame;
			IUIFlow uiFlow_ = uiFlow;
			syncUser.Dispatch (2, () => 
			{
				if(syncConfigSuccess)
				{
					uiFlow_.autoTransitionsEnabled = true;
					resumeGame_.Dispatch();
				}else
				{
					syncUserSuccess = true;
				}
			});
			syncConfig.Dispatch (2, () => 
			{
				if(syncUserSuccess)
				{
					uiFlow_.autoTransitionsEnabled = true;
					resumeGame_.Dispatch();
				}else
				{
					syncConfigSuccess = true;
				}
			});
		}
	}
}
