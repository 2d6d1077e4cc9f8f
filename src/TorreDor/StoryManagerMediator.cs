/*
 * Connects the opening-story view to the rest of the game. Play-story signals start playback. When
 * the story ends, whether played through or skipped, this records "1" in the user's played
 * stories, sends "!ShowWorldMap" and saves the user; a skip also tracks the skip funnel step.
 * Escape is forwarded to the view, which skips the story.
 */
namespace TorreDor
{
	public class StoryManagerMediator: ManagedMediator<IStoryManagerView>
	{
		[Inject]
		public PlayStorySignal playStorySignal { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }
		
		[Inject]
		public IUser user { get; set; }
		
		[Inject]
		public ISettings settings { get; set; }
		
		[Inject]
		public IFacebookService facebook{ get; set; }
		
		[Inject]
		public ISocial social{ get; set; }
		
		[Inject]
		public TrackFunnelSignal trackFunnel { get; set; }

		protected override void OnEsc()
		{
			base.OnEsc();
			view.OnEsc();
		}

		protected override void WireUp()
		{
			playStorySignal.AddListener(OnPlayStory);
			view.onAnimationFineshed += OnAnimationFinished;
			view.onApplicationQuit += OnApplicationQuit;
		}

		protected override void TearDown()
		{
			playStorySignal.RemoveListener(OnPlayStory);
			view.onAnimationFineshed -= OnAnimationFinished;
			view.onApplicationQuit -= OnApplicationQuit;
		}

		public void OnApplicationQuit()
		{
			// The view raises this from its Escape-key check, and it is turned into the global
			// escape signal.
			escSignal.Dispatch();
		}

		public override void RefreshView ()
		{
			view.Refresh();
		}

		private void OnPlayStory(string story)
		{
			view.Play (story);
		}
		
		private void OnAnimationFinished(bool isSkip)
		{
			// The string "1" is added on every finish, whether the story was skipped or not.
			user.storyPlayedData.Add("1");
			managedViewEvent.Dispatch("!ShowWorldMap");
			saveUser.Dispatch(false);
			if(isSkip)
				trackFunnel.Dispatch((int)TrackingFunnelId.skip_opening_movie, TrackingFunnelId.skip_opening_movie.ToString());
		}
	}
}
