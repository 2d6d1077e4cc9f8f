/*
 * Mediator for the win banner. On refresh it fades out the running music stream, using the
 * Christmas stream in event maps that replace the music, then plays the banner sounds, sets the
 * title and refreshes the view. When the view reports continue, it announces this and schedules
 * the last-hurrah signal.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace TorreDor
{
	public class WonBannerMediator : ManagedMediator<IWonBannerView>
	{
		[Inject]
		public StartLastHurrahSignal startLastHurrah { get; set; }

		[Inject]
		public DelayedExecutionSignal delayedExecution { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public ILevelList levelList{get;set;}

		private bool _shouldContinue;

		[Inject]
		public IActivityConfig activityConfig { get; set; }

		protected override void WireUp()
		{
			view.onContinue += OnContinue;
		}

		protected override void TearDown()
		{
			view.onContinue -= OnContinue;
		}

		/// <summary>
		/// In the event map, the faded stream depends on eventReplaceMusic. Outside it, the game
		/// stream is always faded.
		/// </summary>
		public override void RefreshView()
		{
			if(ModelInstance.Instance.levelListService.isInEventMap)
			{
                if (activityConfig.eventReplaceMusic)
                {
					audioService.FadeOut(MusicStreamId.Chrismas_Game);
				}
            else
                {
					audioService.FadeOut(MusicStreamId.Game);
                }
            }
            else
            {
				audioService.FadeOut(MusicStreamId.Game);
			
			}
	
			audioService.Play(AudioId.ShowLevelCompletedBar, true);
			audioService.Play(AudioId.Fireworks, false);
			view.titleText = localizationService.GetText("ui_wonbanner_title");

			view.Refresh();
		}

		private void OnFrameUpdate(float deltaTime)
		{
			if (_shouldContinue && uiFlow.autoTransitionsEnabled)
			{
				_shouldContinue = false;
			}
		}

		/// <summary>
		/// The last hurrah starts after half of wonBannerVisibleDuration. For example, 2 seconds
		/// gives a 1-second delay.
		/// </summary>
		private void OnContinue()
		{
			managedViewEvent.Dispatch(_screenId + "!Continue");
			delayedExecution.Dispatch(settings.wonBannerVisibleDuration * 0.5f, startLastHurrah.Dispatch);
		}
	}
}
