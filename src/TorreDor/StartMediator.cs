/*
 * Runs the transition into a level. RefreshView starts the view's mask fade-in. When the fade-in
 * finishes, this clears cached resources, sends "!BeginLevel" and, after the configured loading
 * duration, crossfades to game music and arms a one-shot callback that sends "!Start". That
 * callback runs immediately if the game is already loaded, otherwise when the game-loaded signal
 * arrives. Hiding starts the view's fade-out; when the fade-out completes, the base hide runs and
 * NGUI's loading flag is cleared 8 s later.
 */
using System;
using Pitaya;
using Pitaya.Services;
using UnityEngine;
using Alsanor.Lambda;

namespace TorreDor
{
	public class StartMediator : ManagedMediator<IStartView>
	{
		[Inject]
		public IUser user { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public GameLoadedSignal gameLoaded { get; set; }

		[Inject]
		public LevelToObjectivesSignal levelToObjectives { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public IGame game { get; set; }

		[Inject]
		public ICharacterInfoList avatarInfoList { get; set; }

		[Inject]
		public ISkillDic skillDic { get; set; }

		[Inject]
		public IAvatarItemDic itemDic { get; set; }

		[Inject]
		public ICustomLevelDic customLevelDic { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound passiveSkillData { get; set; }

		[Inject]
		public IBuffDic buffDic { get; set; }

		[Inject]
		public IEnergy energy { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }
		
		[Inject]
		public IPitayaService pitaya { get; set; }

		[Inject]
		public IActivityConfig activity { get; set; }
		
		[Inject]
		public UpdateAppUISignal updateAppUISignal { get; set; }
		
		private const string UI_EVENT_START_GAME = "!Start";
		
		/// <summary>
		/// Holds the one-shot action run on game load. Each armed version clears itself after
		/// dispatching, and InitGame and OnHide clear it so that no leftover start is sent.
		/// </summary>
		private Action _onGameLoaded;

		private bool isShowDiceResult = false;

		protected override void WireUp()
		{
			gameLoaded.AddListener(OnGameLoaded);
			view.onFadeInDone += OnFadeInDone;
			view.onFadeOutDone += OnFadeOutDone;
		}

		protected override void TearDown()
		{
			gameLoaded.RemoveListener(OnGameLoaded);
			view.onFadeInDone -= OnFadeInDone;
			view.onFadeOutDone -= OnFadeOutDone;
		}

		public override void RefreshView ()
		{
			Application.targetFrameRate = 60;
			view.StartAnim(user.maxLevelIndex);
		}
		
		private void OnFadeInDone()
		{
            ResourcesReloadManager.ClearAll();
			managedViewEvent.Dispatch("!BeginLevel");
			// InitGame is delayed by settings.loadingDuration seconds on the main thread.
			Loom.QueueOnMainThread(InitGame, settings.loadingDuration);
		}

		private void OnFadeOutDone()
		{
			// The base hide runs here, after the fade-out ends; OnHide itself only starts the
			// fade.
			base.OnHide();
			Loom.QueueOnMainThread(()=>{
				NGUITools.IsLoading = false;
			}, 8f);
		}
		
		private void InitGame ()
		{
			_onGameLoaded = null;
			var gameEventNummber = user.GetStars(levelList.currentLevelIndex);
            StartGame ();
		}

		/// <summary>
		/// Replaying a level below the user's max index costs at most
		/// settings.replayRequiredEnergy, while a new level or a zero-cost level uses the level's
		/// energy as is. Example: cost 5, replay cost 2, current index 3 below max 7 gives 2.
		/// </summary>
		private int GetRequiredEnergy()
		{
			int actualNeededEnergy = levelList.level.energy;
			if (actualNeededEnergy > 0 && levelList.currentLevelIndex < user.maxLevelIndex)
				actualNeededEnergy = Mathf.Min(levelList.level.energy, settings.replayRequiredEnergy);
			return actualNeededEnergy;
		}
		
		protected override void OnHide()
		{
			_onGameLoaded = null;
			view.OnDelete();
		}

		private void OnGameLoaded()
		{
			if (_onGameLoaded != null)
				_onGameLoaded();
		}

		/// <summary>
		/// Starts the game.
		/// </summary>
		private void StartGame()
		{
			if (ModelInstance.Instance.levelListService.isInEventMap)
			{
				// On an event map, the activity config supplies a replacement track for the
				// crossfade.
				audioService.Crossfade(MusicStreamId.WorldMap, MusicStreamId.Game, activity.eventReplaceMusic);
			}
			else
			{
				audioService.Crossfade(MusicStreamId.WorldMap, MusicStreamId.Game);
			}

            if ( settings.useEnergySystem )
		    	StartGameEnergySystem();
            else
                StartGameLifeSystem();

			// If loading already finished, the signal has already fired, so the armed callback is
			// run directly.
			if ( game.loaded )
				OnGameLoaded();
		}

		private void StartGameEnergySystem ()
		{
			_onGameLoaded = () =>
			{		
				managedViewEvent.Dispatch(UI_EVENT_START_GAME);
				_onGameLoaded = null;
			};
		}

		private void StartGameLifeSystem()
		{
			// With no lives left nothing is armed, so "!Start" is not sent.
			if ( user.lives > 0 )
            {
                _onGameLoaded = () =>
                {
                    managedViewEvent.Dispatch(UI_EVENT_START_GAME);
                    _onGameLoaded = null;
                };
            }
        }
        
        private void Cancel ()
		{
		}
	}
}
