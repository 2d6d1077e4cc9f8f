/*
 * Connects the new intro view to game state. On show it fills the button and incentive texts, and
 * it keeps the login incentive visible only while Facebook is logged out. When the view reports
 * that the launch animation has finished, new players go straight into the first level and
 * everyone else goes to the world map.
 */
namespace TorreDor
{
    public class IntroNewMediator : ManagedMediator<IIntroNewView>
    {
        [Inject]
        public IFacebookService facebookService { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        protected override void WireUp()
        {
            view.onStart += OnStart;
            view.onAnimationFinished += OnAnimationFinished;
            view.onEdit += OnEdit;
            facebookService.onLogin += UpdateForFacebookStatus;
        }

        protected override void TearDown()
        {
            view.onStart -= OnStart;
            view.onAnimationFinished -= OnAnimationFinished;
            view.onEdit -= OnEdit;
            facebookService.onLogin -= UpdateForFacebookStatus;
        }

		void UpdateForFacebookStatus()
        {
			view.SetLoginIncentiveTextAction( facebookService.state == FacebookState.LoggedOut );
        }

        /// <summary>
        /// Texts and incentive visibility are set before base.OnShow runs.
        /// </summary>
        protected override void OnShow() {
			view.startButtonText = localizationService.GetText("button_newintro_play");
			view.facebookLoginText = localizationService.GetText("button_newintro_login");
			view.loginIncentiveText = localizationService.GetText("ui_newintro_login_incentive");
			UpdateForFacebookStatus();

            base.OnShow();
        }

        void OnStart()
        {
			audioService.Play(AudioId.NeutralButton, true);
			//Sound: Play/ClubCat made a sound/18. Launch cat from the ship
			audioService.Play(AudioId.IntroScreenLaunchCat, true);
        }

        void OnAnimationFinished()
        {
            // maxLevelIndex at or below 0 means no progress. The level index is reset and the
            // change signal is sent before "!StartLevel", so the level opened is level 0.
            if (user.maxLevelIndex <= 0)
            {
                // First time playing so reset current level to be first level
                levelList.currentLevelIndex = 0;
                currentLevelIndexChanged.Dispatch();
				managedViewEvent.Dispatch("!StartLevel");
            }
            else
            {
				managedViewEvent.Dispatch("!ShowWorldMap");
            }
			trackFunnel.Dispatch(10, "play_button");
        }

        void OnEdit()
        {
        }
    }
}
