/*
 * Runs the app start sequence once the models are bound. It records the start time, mediates the
 * root context view and the UI root views, initialises in-app purchase products and refreshes the
 * app UI. It then sends tracking and funnel events, may show the forced-update page, and attaches
 * the app frame-update object to the tick service. Finally, a player with no level scores receives
 * each configured welcome mail that they do not already have.
 */
using strange.extensions.command.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class InitApp : Command
	{
		[Inject]
		public ITimeTicker timeTicker { get; set; }
		[Inject]
		public IContextView view { get; set; }
		[Inject]
		public MediateViewSignal mediateView { get; set; }
		[Inject]
		public InitManagedViewsSignal initManagedViews { get; set; }
		[Inject]
		public ManagedViewEventSignal managedViewEvent { get; set; }
		[Inject]
		public UpdateAppUISignal updateAppUI { get; set; }
		[Inject]
		public IPricing pricing { get; set; }
		[Inject]
		public TrackFunnelSignal 	trackFunnel { get; set;}
		[Inject]
		public TrackSignal 	track 	{ get; set; }
		[Inject]
		public IConfigService configs { get; set; }
		[Inject]
		public ISettings 	settings{ get; set; }
		[Inject]
		public IUser 	 	user { get; set; }
		[Inject]
		public ITickService 	tickService{ get; set; }
		[Inject]
		public IAppFrameUpdate 	appFrameUpdate{ get; set; }
		[Inject]
		public IActivityConfig activity { get; set; }
		[Inject]
		public SaveUserSignal saveUser { get; set; }
        [Inject]
        public Pitaya.Services.IPitayaService pitayaService { get; set; }

		public override void Execute ()
		{
            trackFunnel.Dispatch((int)FunnelType.LoadingUIShow, TrackingFunnelId.start_loading_ui.ToString());
			Log.Info ("INIT APP ...");

            // Set before InitAppFrame attaches the per-frame handler that is given this same
            // ticker, so frame updates see a start time.
            timeTicker.startTime = Alsanor.ThreadSafe.Time.EpochTime();

			mediateView.Dispatch (view);
			initManagedViews.Dispatch (ViewUtilitites.GetUIRootViews());

            // The purchase service singleton can be absent, and product setup is then skipped
            // rather than failing the rest of startup.
            if(IAPService.Instance != null) {
                IAPService.Instance.InitProducts();
            }

			updateAppUI.Dispatch ();

			if (EditorLoader.isActive) {
				OnEdit ();
			}

			(view as IAppView)?.AppStarted ();

			track.Dispatch (TrackingCallId.AppLogins);
            trackFunnel.Dispatch((int)FunnelType.LoadingUIEnd, TrackingFunnelId.end_loading.ToString());
			Log.Info ("INIT APP DONE.");

			//if enforceUpdate, show update page
			if (configs.enforceUpdate) {
				// Only an event is dispatched here; the rest of startup still runs, so frame
				// updates and welcome mails happen even when the update page is shown.
				managedViewEvent.Dispatch ("!ShowUpdate");
			}

			InitAppFrame ();

			// An empty levelScores marks a new player. Example: newUserLocalMails ["a", ""] with
			// localMail ["xa"] adds nothing, because "xa" contains "a" and the empty key is
			// skipped.
			if (user.levelScores.Count == 0) { 
				for (int i = 0; i < settings.newUserLocalMails.Count; i++) {
					string config = settings.newUserLocalMails [i];
					if (!string.IsNullOrEmpty (config)) {
						if (!IsContainLocalMail (config) && !user.newUserGotLocalMails.Contains (config)) {
							user.AddLocalMail (config);
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches by substring, not equality, so any stored mail string that contains the key
		/// counts; a null list returns false.
		/// </summary>
		private bool IsContainLocalMail(string key){
			if (null != user.localMail) {
				for (int i = 0; i < user.localMail.Count; i++) {
					if (user.localMail [i].Contains (key)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The frame-update object was created with new rather than injected, so its dependencies
		/// are copied in by hand before it is subscribed. Each call adds another subscription, so
		/// this must run only once per start.
		/// </summary>
		private void InitAppFrame(){
			appFrameUpdate.timeTicker = injectionBinder.GetInstance<ITimeTicker> ();
			appFrameUpdate.settings = injectionBinder.GetInstance<ISettings> ();
			appFrameUpdate.energy = injectionBinder.GetInstance<IEnergy> ();
			appFrameUpdate.user = injectionBinder.GetInstance<IUser> ();
			appFrameUpdate.activity = injectionBinder.GetInstance<IActivityConfig> ();
			appFrameUpdate.saveUser = injectionBinder.GetInstance<SaveUserSignal> ();
			tickService.onFrameUpdate += appFrameUpdate.OnFrameUpdate;
		}

		void OnEdit () {
			// No title screen ends the loading in the editor: it ends here, or every screen would wait on it.
			LoadingHandler.CurrentInstance.CleanUp ();
			managedViewEvent.Dispatch ("!StartEditor");
		}
    }
}
