
/*
 * Fills the surrender dialog with localized texts, the title including the one-based level number,
 * and handles its two buttons. Retry dispatches a restart for this screen. Quit cancels the game
 * and sends this screen's "!Quit" event. Both play a button sound first.
 */
namespace TorreDor
{
	public class SurrenderMediator : ManagedMediator<ISurrenderView>
	{
		[Inject]
		public RestartLevelSignal restartLevel { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public CancelGameSignal cancelGame { get; set; }

		protected override void WireUp()
		{
			view.onRetry += RestartLevel;
			view.onQuit += Quit;
		}
		
		protected override void OnShow()
		{
			// currentLevelIndex is zero-based, so index 4 is shown as level 5.
			view.titleText = localizationService.GetText("ui_surrender_title", levelList.currentLevelIndex+1);
			view.bubbleText = localizationService.GetText("ui_surrender_bubble");
			view.mainText = localizationService.GetText("ui_surrender_text");
			view.buttonText = localizationService.GetText("button_retry");
			base.OnShow();
		}

		protected override void TearDown()
		{
			view.onRetry -= RestartLevel;
			view.onQuit -= Quit;
		}
		
		private void Quit()
		{
			audioService.Play(AudioId.NeutralButton, true);
			// The game is cancelled before the screen's quit event is sent.
			cancelGame.Dispatch();
			managedViewEvent.Dispatch(_screenId + "!Quit");
		}

		private void RestartLevel()
		{
			audioService.Play(AudioId.NeutralButton, true);
			restartLevel.Dispatch (_screenId);
		}
	}
}
