/*
 * Drives the background view from game signals. On register it subscribes the view's color setter
 * and three handlers, and on remove it unsubscribes the same four. A level index change looks up
 * the world for the current level and loads that world's background. The last-hurrah start turns
 * the background animation on, and a match end turns it off.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	/**
	 * mediator for background
	 */ 
	public class BackgroundMediator :Mediator<IBackgroundView>
	{
		
		/// <summary>
		/// Resource path of the background last sent to the view, null until the first update.
		/// </summary>
		private string _currentFile;
		
		[Inject] public ILevelList levels {get;set;}
		[Inject] public IWorlds worlds {get;set;}
		
		[Inject] public SetBackgroundColorSignal setBackgroundColor {get; set;}
		[Inject] public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }
		[Inject] public StartLastHurrahSignal startLastHurrah { get; set; }
        [Inject] public HandleMatchEndSignal handleMatchEnd { get; set; }


		public override void OnRegister()
		{
			base.OnRegister();

			setBackgroundColor.AddListener(view.SetBackgroundColor);
			currentLevelIndexChanged.AddListener(UpdateBackground);
            startLastHurrah.AddListener(OnStartLastHurrah);
            handleMatchEnd.AddListener(OnMatchEnd);
        }

        public override void OnRemove()
		{
			base.OnRemove();

			setBackgroundColor.RemoveListener(view.SetBackgroundColor);
			currentLevelIndexChanged.RemoveListener(UpdateBackground);
            startLastHurrah.RemoveListener(OnStartLastHurrah);
            handleMatchEnd.RemoveListener(OnMatchEnd);
        }

        private void OnStartLastHurrah()
        {
            view.SetLastHurrahBackgroundAnimation(true);
        }

        /// <summary>
        /// The result is ignored, so any match end turns the animation off.
        /// </summary>
        private void OnMatchEnd(RoundStats.Result result)
        {
            view.SetLastHurrahBackgroundAnimation(false);
        }

        /// <summary>
        /// Example: with worlds starting at 0 and 20 and current level 25, the world starting at 20
        /// is chosen and Backgrounds/ plus its background name is built. The view is told only when
        /// that path differs from the last one, so moving between levels of one world does not
        /// reload the background.
        /// </summary>
        private void UpdateBackground()
		{
			World world = worlds.GetWorldFor(levels.currentLevelIndex);
			string backgroundFile = "Backgrounds/" + world.background;

			if(_currentFile == null || _currentFile != backgroundFile)
			{
				view.SetBackground(backgroundFile);
				_currentFile = backgroundFile;
			}
		}
	}
}
