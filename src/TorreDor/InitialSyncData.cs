/*
 * Brings downloadable content and configuration up to date before the map opens. Execute retains
 * the command so it outlives its own return, reads the cloud bucket, and hands InvokeS a block
 * that loads the language and listens for download completion. That block then either checks for a
 * hot update under a version-named path or, for players below the configured level, skips the
 * check. When the download reports completion, or reports an error after the local check passed,
 * the bundle config is loaded and awaited. The refresh and finish-init signals are then
 * dispatched, audio preferences are applied and the loading-map screen is requested.
 */
using System;
using strange.extensions.command.impl;
using calmefen;
using Pitaya.Services;
using calmefen.Base;
using EvleRix.Data;

namespace TorreDor
{
	public class InitialSyncData : Command
	{
		[Inject]
		public AppContext.FinishInitContextSignal finishInitContext { get; set; }
        [Inject]
        public IUserDataService userDataService { get; set; }
		[Inject]
		public ServerCommunicationErrorSignal serverCommunicationErrorSignal { get; set; }
        [Inject]
        public ServerCommunicationSignal serverCommunicationSignal {get;set;}
        [Inject] 
        public ISettings settings { get; set; }
        [Inject] 
        public ManagedViewEventSignal managedViewEvent { get; set; }
		[Inject]
		public IConfigService configService { get; set; }
		[Inject]
		public RefreshFromConfigSignal refreshConfig { get; set; }
		[Inject]
		public IAudioService audioService { get; set; }
        [Inject]
        public IPitayaService pitayaService { get; set; }
        [Inject]
        public IUser user { get; set; }

        /// <summary>
        /// Kept in a field so the completion lambda, which runs long after Execute returns,
        /// dispatches the same signal.
        /// </summary>
        private AppContext.FinishInitContextSignal finishInitContext_;
        private int initStep = 0;
        public override void Execute ()
		{
            initStep = 0;
            this.finishInitContext_ = finishInitContext;

            // Without Retain, StrangeIoC would treat the command as finished when Execute returns,
            // although its work completes later in callbacks.
            Retain();

            pitayaService.ReadFromBucket();

            InvokeS.Run (()=>{
                    configService.LoadLanguage();
                    calmefen.HotUpdateImportWWW importWWW = calmefen.HotUpdateImportInstance.GetWWW();
                    EventManagerExtensionsClass.AddEvent<InitialSyncDataArg>(this,CallBackDownloadCompleted);
                    // Dots become underscores, so appVersion "1.2.3" gives "HotUpdate/1_2_3".
                    string path = "HotUpdate/" + BuildEnvironmentConfig.current.appVersion.Replace ('.', '_');
                    // Example: with hotUpdateLevel 5, a player with 4 level scores skips the check
                    // and one with 5 or more runs it.
                    if (user.levelScores.Count >= settings.hotUpdateLevel) {
                        // A PitayaData startup failure is only logged, so the update check still
                        // proceeds.
                        try{
                            PitayaData.StartUp("CheckHotUpdate");
                        } catch(Exception e) {
                            Log.Warning("Failed to Init PitayaData : " + e.Message);
                        }
                        importWWW.CheckUpdate(FileHelper.ContactPath(ServiceConsts.GetResourceURL(), path));
                    }
                    else {
                        importWWW.SkipUpdate();
                    }
                },1f);
        }

		/// <summary>
		/// Completion and error are checked independently; an error continues startup only when
		/// LoadingView reports that the local update check succeeded, and otherwise is only logged.
		/// </summary>
		void CallBackDownloadCompleted (object sender,calmefen.Base.BaseEventArg arg)
        {
            this.RemoveAllEvent();
            try{
                PitayaData.StartUp("DownloadComplete");
            }catch(System.Exception e) {
                Log.Warning("Failed to Init PitayaData : " + e.Message);
            }
				calmefen.HotUpdateImportWWW importWWW = calmefen.HotUpdateImportInstance.GetWWW();
				if (importWWW.IsCompleted()) {
					OnInitialSyncDataCompleted();
				}

				if (importWWW.HasError()) {
					if (LoadingView.IsCheckUpdateLocalSuccess) {
						OnInitialSyncDataCompleted ();
						return;
					}
					TorreDor.Log.Error ("check update version error: msg=" + importWWW.GetLastError());
				}
        }

        void OnInitialSyncDataCompleted()
        {
			calmefen.HotUpdateImportInstance.GetWWW();
			configService.LoadBundleConfig ();

			// refreshConfig and finishInitContext_ are dispatched only after
			// configService.isCompleted() reports true, so their listeners read loaded
			// configuration.
			WaitFor.Run (() => {
				return configService.isCompleted();
			}, () => {
				refreshConfig.Dispatch ();


				// Separate try blocks keep a failure while finishing context init from stopping
				// the home screen and audio setup below.
				try
				{
					finishInitContext_.Dispatch ();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError (" InitialSyncData finishInitContext_ error" + e);
				}


				try
				{
					// ShowHome is queued through Loom's main-thread queue with 0.2f rather than
					// called directly from this callback.
					Loom.QueueOnMainThread (()=>{
						ShowHome ();
					}, 0.2f);
					
					IUser user = ModelInstance.Instance.user;
					audioService.SetUserPreferences (user.hasMusic, user.hasSound);
				}
				catch (Exception e)
				{
					// The log records which of the user model and the audio service was null, to
					// tell the two failure causes apart.
					UnityEngine.Debug.LogError (
						"InitialSyncData user data or audio service null "
						+ (ModelInstance.Instance.user == null) + " "
						+ (audioService == null) + " " + e);
				}
			});
        }

        void ShowHome()
        {
            // When the editor loader is active, the map screen is not requested.
            if (!EditorLoader.isActive) {
				managedViewEvent.Dispatch ("!LoadingMap");
			}
        }
	}
}
