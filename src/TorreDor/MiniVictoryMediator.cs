/*
 * Runs the result screen shown after a level is won. After loading, RefreshView sets the title,
 * stars, score, avatar, rewards and next-unlock goals, grants the rewards, syncs stars and coins
 * to the pitaya service and sends mission-progress signals. Mini levels take their own branch,
 * which replaces the stars and score with the values stored for the current mini character and
 * fills a three-slot progress strip. View button events, wired in WireUp, lead to the next level,
 * a retry, a quit or a mini quit, and each path hands off to other screens through
 * managedViewEvent strings. DoShow sets _screenId, so it must run before OnMiniQuit builds its
 * event names.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TorreDor
{
	public class MiniVictoryMediator : ManagedMediator<IMiniVictoryView>
	{
		[Inject]
		public ILevelList levels { get; set; }
		[Inject]
		public IUser user { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public RestartLevelSignal restartLevel { get; set; }

		[Inject]
		public UpdateAppUISignal updateAppUI { get; set; }

		[Inject]
		public RemoveGameSignal removeGame { get; set; }

		[Inject]
		public TrackFunnelSignal trackFunnel { get; set; }

		[Inject]
		public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public IFacebookService facebookService { get; set; }

		[Inject]
		public ShowMessageSignal showMessage { get; set; }

	    [Inject]
		public Pitaya.Services.IPitayaService pitaya { get; set; }

		[Inject]
		public ICustomLevelDic customLevelDic { get; set; }

		[Inject]
		public IMiniCharDic miniCharDic { get; set; }

		[Inject]
		public MissionDoneSignal missionDone { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public ScoreAndObjectivesUpdatedSignal scoreAndObjectivesUpdated { get; set; }

		[Inject]
		public ICharacterInfoList avatar_dic { get; set; }

		[Inject]
		public IScoreRankArgs scoreRankArgs { get; set; }
		[Inject]
		public IUIState uiState { get; set; }

	    [Inject]
	    public IScoreAndObjectivesUpdatedArgs scoreAndObjectivesArgs { get; set; }

		[Inject]
		public IUnlockConfigList unlockConfigList { get; set; }

		[Inject]
		public PuzzleMissionDoneSignal puzzleMissionDone {get;set;}

		[Inject]
		public QuitGameSignal quitGameSignal {get;set;}

	    /// <summary>
	    /// The view passes a zero-based star number that indexes this list, so only 0, 1 and 2 are
	    /// valid.
	    /// </summary>
	    private IList<AudioId> _starSounds = new List<AudioId> { AudioId.VictoryStar1, AudioId.VictoryStar2, AudioId.VictoryStar3 };
        /// <summary>
        /// Each subscription here is undone in TearDown. If one is added without its removal, its
        /// handler keeps firing after the view closes.
        /// </summary>
        protected override void WireUp ()
		{
			view.onNext += StartNextLevel;
			view.onRetry += Restart;
			view.onQuit += Quit;
			view.playVictorySound += PlayVictorySound;
			view.playStarAudio += PlayStarAudio;
			view.onMiniQuit += OnMiniQuit;
			quitGameSignal.AddListener(QuitGameFromSignal);
		}

		/// <summary>
		/// Escape acts like the Quit button: the level index still advances, but the next level is
		/// not started automatically.
		/// </summary>
		protected override void OnEsc ()
		{
			base.OnEsc ();
			Quit ();
		}

		protected override void TearDown ()
		{
			view.onNext -= StartNextLevel;
			view.onRetry -= Restart;
			view.onQuit -= Quit;
			view.playVictorySound -= PlayVictorySound;
			view.playStarAudio -= PlayStarAudio;
			view.onMiniQuit -= OnMiniQuit;
			quitGameSignal.RemoveListener(QuitGameFromSignal);
		}

		private void ShowScoreRank(int stars)
		{
			scoreRankArgs.showNPCScore = false;
			// Only a three-star result gets the nonzero delay of 5.
			scoreRankArgs.delayShow = stars < 3 ? 0 : 5;
			scoreRankArgs.refreshSelf = true;
			// The rank panel is opened through the Loom main-thread queue with a 0.1 delay rather
			// than at once.
			Loom.QueueOnMainThread(() => {
				managedViewEvent.Dispatch("!ShowScoreRank");
			}, 0.1f);
		}

		public override void RefreshView ()
		{
			// While a loading screen exists, the view is only hidden and nothing is granted.
			// Awards and mission reports happen only on a later call made after loading ends.
			if (LoadingHandler.CurrentInstance != null) {
				view.HideWhenLoading();
				return;
			}
			else {
				view.SetLevelNum(user.maxLevelIndex, levelList.currentLevelIndex, settings.forceToNextLevel);
				view.ShowAfterLoading();
			}
			// The funnel id is the 1-based level times 100 plus 49. For example, currentLevelIndex
			// 4 gives 549, and the Next button on the same level reports 550.
			var funnelId = (levelList.currentLevelIndex + 1) * 100 + 49;
			trackFunnel.Dispatch(funnelId, "result screen of level " + (levelList.currentLevelIndex + 1));
			updateAppUI.Dispatch();
			// GetLevelAward adds to user.energy, so every pass through this point can grant the
			// heart again.
			GetLevelAward();
			this.DoShow();

			if (TapjoyUnity.Tapjoy.IsConnected) {
				TapjoyUnity.Tapjoy.SetUserLevel(levelList.currentLevelIndex + 1);
			}
		}

		/// <summary>
		/// The signal's string is used directly as the managed view event, after the game is
		/// removed and the user is saved.
		/// </summary>
		private void QuitGameFromSignal(string param)
		{
			removeGame.Dispatch();
			saveUser.Dispatch(false);
			managedViewEvent.Dispatch(param);
		}
		
		protected void DoShow()
		{
			if (LevelType.IsEventLevel(levelList.currentLevelIndex))
			{
				// Event levels are numbered from the start of the event area, not from the first
				// level.
				view.titleText = localizationService.GetText("summer_event_stage_title", levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL);
			}
			else
			{
				view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1);
			}
			RefreshSumikkoAnimation();
			var SCORE_PREFIX = localizationService.GetText("ui_score");
            var THOUSANDS_SEPARATOR = localizationService.GetText("thousands_separator");
			// For mini levels this value and the score are replaced further down with the mini
			// character's own records.
			int stars = user.GetStars(levelList.currentLevelIndex);
			int score = uiState.victoryView.totalScore;
			bool is_new = user.isStarsNew;
			view.SetStars(stars, is_new);
			view.SetScore(score, SCORE_PREFIX, THOUSANDS_SEPARATOR, is_new, stars);
			view.SetHappinessScore(uiState.victoryView.happinessScore, THOUSANDS_SEPARATOR);

			view.SetRefillBadge(ShouldShowRefillBadge());
			if (stars < 3)
			{
				view.SetShareButton(false);
			}
			else
			{
				view.SetShareButton(true);
			}
			// syncUserStars receives the 1-based level number.
			syncUserStars(this.levelList.currentLevelIndex + 1, stars, score);
			if (LevelType.GetLevelType(this.levelList.currentLevelIndex) == LevelType.TypeID.Mini) {
				_screenId = "MiniVictory";
				int miniID = this.user.miniLevelData.currentMiniID;
				if (miniID > 0) {
					stars = this.user.miniLevelData.GetLevelStarByLevel(this.levelList.currentLevelIndex);
					view.SetStars(stars, is_new);
					var scores = this.user.miniLevelData.GetLevelScoresByID(miniID);
					// The newest score is the last entry. If the list is empty, the score from
					// uiState stays on screen.
					int lastIndex = scores.Count - 1;
					if (lastIndex >= 0) {
						score = scores [lastIndex];
						view.SetScore(score, SCORE_PREFIX, THOUSANDS_SEPARATOR, is_new, stars);
						view.SetHappinessScore(uiState.victoryView.happinessScore, THOUSANDS_SEPARATOR);
					}
					IMiniChar miniChar = this.miniCharDic.getMiniCharByID(miniID);
					// The title is built from the number of scores recorded for this mini
					// character.
					string title = this.localizationService.GetText ("minivictory_title", scores.Count.ToString ());
					view.SetStr(title, this.localizationService.GetText (miniChar.detail));
				}
				RefreshLevelProgress();
			} else {
				_screenId = "Victory";
			}
			// These mission reports fire on every showing: one always, one only for boss levels,
			// and one only for indexes below 999.
			missionDone.Dispatch(new MissionVO(1, this.levelList.currentLevelIndex + 1, 1));
			if (levelList.level.hasBoss) {
				missionDone.Dispatch(new MissionVO(3, this.levelList.currentLevelIndex + 1, 1));
			}
			if (levelList.currentLevelIndex < 999) {
				missionDone.Dispatch(new MissionVO(8, 0, 1));
			}
			// For mini levels this is the reassigned mini star count, which decides the rank panel
			// delay.
			ShowScoreRank(stars);
			RefreshNextGoal();
			view.Refresh();
			OnRefreshGameUI(scoreAndObjectivesArgs.progress, scoreAndObjectivesArgs.completionPercentage);
			puzzleMissionDone.Dispatch();
		}

		/// <summary>
		/// The badge needs all three conditions: the energy system is on, the level has a boss, and
		/// this win just reached the newest max level. For example, currentLevelIndex 9 with
		/// maxLevelIndex 10 and isMaxLevelNew set.
		/// </summary>
		private bool ShouldShowRefillBadge()
		{
			bool clearedMaxLevel = levelList.currentLevelIndex + 1 == user.maxLevelIndex && user.isMaxLevelNew;
			return settings.useEnergySystem && levelList.level.hasBoss && clearedMaxLevel;
		}

		private void RefreshSumikkoAnimation()
		{
			if (LevelType.GetLevelType(this.levelList.currentLevelIndex) == LevelType.TypeID.Mini) {
				int id = this.user.miniLevelData.currentMiniID;
				var chararter = this.avatar_dic.GetCharacterByMiniID (id);
				view.currentFightAvatar = chararter.GetAvatarType();
			} else {
				var chararter = this.avatar_dic.GetCharacterByID (user.avatarData.currentFightAvatarID);
				view.currentFightAvatar = chararter.GetAvatarType ();
			}
		}

		/// <summary>
		/// If the level has no config entry, every award shows as zero and nothing is granted or
		/// synced. Otherwise coin_award and first_award are shown and granted together as coins.
		/// </summary>
		private void GetLevelAward(Action doneAction = null)
		{
			bool clearedMaxLevel = levelList.currentLevelIndex + 1 == user.maxLevelIndex && user.isMaxLevelNew;
			var levelInfo = customLevelDic.GetItemByLevel(levelList.currentLevelIndex);
			if(levelInfo == null)
			{
				view.SetAward(0, 0, 0, 0);
				return;
			}
			int coinNum = levelInfo.coin_award;
			int dailyAward = 0;
            int pieceCount = 0;
			int heartNum = clearedMaxLevel ? 1 : 0;
            pieceCount = levelInfo.first_award;
            // Integer division then multiplication rounds the avatar id down to its thousand, for
            // example 2034 becomes 2000.
            int current_char = user.avatarData.currentFightAvatarID / 1000 * 1000;
            // && binds tighter than ||, so a best_char of 0 grants best_award to any avatar,
            // including one whose rounded id is 0.
            if(current_char > 0 && current_char == levelInfo.best_char || levelInfo.best_char == 0) // best_char = 0 goes to everyone
            {
                dailyAward = levelInfo.best_award;
            }
			user.energy += heartNum;

            // miniid is best_char divided by 1000, for example 2000 gives 2. It is 0 when the
            // level names no best character.
            int miniid = levelInfo.best_char <= 0? 0 : levelInfo.best_char / 1000;

			view.SetAward(coinNum + pieceCount, dailyAward, heartNum, miniid);
			missionDone.Dispatch(new MissionVO(7, current_char, 1, false));
			
			// The coin change from HandleCoin is synced under the label "Vict" plus the 1-based
			// level. doneAction runs only in the server callback, and RefreshView passes none.
			pitaya.syncEcnomicLaw(user.HandleCoin(0, coinNum + pieceCount, dailyAward),
				"Vict"+(levelList.currentLevelIndex + 1),
				delegate(string json){
					if (doneAction != null) {
						doneAction();
					}
				});
		}

		private void StartNextLevel()
		{
			audioService.Play(AudioId.NeutralButton, true);

			var funnelId =(levelList.currentLevelIndex + 1) * 100 + 50;
			trackFunnel.Dispatch(funnelId, "pushed Go to Next of level   "  + (levelList.currentLevelIndex + 1));

			// true asks the next-level flow to start the level automatically where it can.
			AdvanceToNextLevel(true);
		}

		private void Quit()
		{
			audioService.Play(AudioId.NeutralButton, true);

			AdvanceToNextLevel(false);	
		}
		private void Restart()
		{
			// The user is saved before the restart signal fires.
			saveUser.Dispatch(false);
			audioService.Play(AudioId.NeutralButton, true);
			updateAppUI.Dispatch();
            restartLevel.Dispatch("");
		}

		private void PlayVictorySound()
		{
			audioService.Play(AudioId.LevelWon, true);
		}

		private void PlayStarAudio(int num)
		{
			AudioId sound = _starSounds[num];
			audioService.Play(sound, true);
		}

		private void AdvanceToNextLevel(bool autoStartNextLevel)
		{
			// The game is removed and the user saved before the index changes, whichever branch
			// follows.
			removeGame.Dispatch();
			saveUser.Dispatch(false);
			var nextLevelIndex = levelList.currentLevelIndex + 1;
			
			// Past the last level the index is left unchanged, and the world map is told to stop
			// on settings.maxLevel.
			if (nextLevelIndex >= settings.maxLevel)
			{
                uiState.worldMap.autoStartNextLevel = false;
                uiState.worldMap.retryLevel = settings.maxLevel;
				managedViewEvent.Dispatch("!Quit");
				return;
			}
			
			// The index is advanced first, so the check below compares the new level with
			// maxLevelIndex.
			levelList.currentLevelIndex = nextLevelIndex;
			currentLevelIndexChanged.Dispatch();
			// When the next level is the newly unlocked one, clearing isMaxLevelNew lets this
			// avatar-advance path run only once. The world map keeps the auto-start choice.
			if (levelList.currentLevelIndex == user.maxLevelIndex && user.isMaxLevelNew)
			{
				user.isMaxLevelNew = false;
                uiState.worldMap.autoStartNextLevel = autoStartNextLevel;
				uiState.worldMap.retryLevel = nextLevelIndex;
				managedViewEvent.Dispatch("!AdvanceAvatar");
			}
			else 
			{
				if (autoStartNextLevel)
				{
					// Even when Next was pressed, newLevelStars above 0 sends the player to the
					// map instead of restarting into the next level.
					if (user.newLevelStars > 0)
					{
						managedViewEvent.Dispatch("!Quit");				
						return;
					}
					managedViewEvent.Dispatch("!RestartCleanup");
					managedViewEvent.Dispatch("!Restart");
				}
				else
				{

					managedViewEvent.Dispatch("!Quit");				
				}
			}
	   }
	
	public void TrackFunnel()
	{
		// Subtracting 1 and adding 1 back makes level equal to currentLevelIndex, and only indexes
		// up to 37 are tracked. For example, index 5 gives funnel id 119 and "level5_next_button".
		var lastLevel = levelList.currentLevelIndex - 1;
		if (lastLevel <= 36)
		{
			var level = lastLevel + 1;
			var funnelId = (level + 1) * 20 - 1;
			string name = "level"+level+"_next_button";
			trackFunnel.Dispatch(funnelId, name);					
		}
	}

	private void syncUserStars(int current_level, int level_stars, int level_score)
	{
		// The total adds the stars of every normal and event level.
		List<int> levelScores = this.user.levelStars;
		int total_stars = 0;
		foreach (int score in levelScores)
		{
			total_stars += score;
		}
		foreach (int score in this.user.eventLevelStars)
		{
			total_stars += score;
		}

		// An empty name is replaced on the user object itself, so the default name is kept from
		// then on.
		if (string.IsNullOrEmpty(this.user.userName)) {
			this.user.userName = this.localizationService.GetText ("common_new_defaultname");
		}
		pitaya.syncPlayerData(this.user.userName, this.user.avatar, total_stars, this.user.levelStars.Count, current_level, level_stars, level_score,
			user.recieve_heart,
			this.user.eventLevelScores.Count,
			this.user.currentBanner);

		// The full star total is sent as the mission value, not this level's stars.
		missionDone.Dispatch(new MissionVO(2, 0, total_stars, true));
	}

	/// <summary>
	/// After three or more recorded scores on the current mini character the mini result screen
	/// opens. In every other case the screen is cancelled. Both event names use the prefix set in
	/// DoShow.
	/// </summary>
	private void OnMiniQuit () {
		audioService.Play(AudioId.NeutralButton, true);
		if (LevelType.GetLevelType(this.levelList.currentLevelIndex) == LevelType.TypeID.Mini) {
			int miniID = this.user.miniLevelData.currentMiniID;
			if (miniID > 0) {
				this.miniCharDic.getMiniCharByID(miniID);
				var mg = this.user.miniLevelData.GetLevelScoresByID(miniID);
				if (mg.Count >= 3)
				{
					managedViewEvent.Dispatch(_screenId + "!ShowMiniResult");
				} else {
					managedViewEvent.Dispatch(_screenId + "!Cancel");
				}
			} else {
				managedViewEvent.Dispatch(_screenId + "!Cancel");
			}
		} else {
			managedViewEvent.Dispatch(_screenId + "!Cancel");
		}

	}

        private void OnRefreshGameUI(IList<ObjectiveProgress> progress, float completionPercentage)
        {
            foreach (var objective in progress)
            {
                // Each objective gets "collected/target" text, for example "3/10".
                objective.displayText = string.Format("{0}/{1}", objective.collected, objective.target);
            }

            view.InitIcons(progress);
        }
		
		private void RefreshLevelProgress()
		{
			int miniID = this.user.miniLevelData.currentMiniID;
			List<int> miniLevelScore = this.user.miniLevelData.GetLevelScoresByID(miniID);
			List<int> stateDataList = GetLevelScoreState (miniLevelScore);
			view.SetMiniLevelsProgress (stateDataList);
		}

        /// <summary>
        /// Builds three slots: 1 for each recorded score, 0 for the next one to play, -1 for later
        /// ones. One score gives [1, 0, -1], and three or more give [1, 1, 1].
        /// </summary>
        private List<int> GetLevelScoreState(List<int> miniLevelScore)
        {
            List<int> stateDataList = new List<int>();
            for (int i = 0; i < 3; ++i)
            {
                int state = -1;
                if (i < miniLevelScore.Count)
                {
                    state = 1;

                }
                else if (i == miniLevelScore.Count)
                {
                    state = 0;
                }
                else
                {
                    state = -1;
                }
                stateDataList.Add(state);
            }
            return stateDataList;
        }
		/// <summary>
		/// Both dictionaries are walked in their enumeration order and stop at the first match.
		/// </summary>
		private void RefreshNextGoal ()
		{
			int lastIndex = 0;
			int nextIndex = 1;
			int currentIndex = user.maxLevelIndex;
			var corner_dic = unlockConfigList.unlockCornerDic;
			var avatar_dic = unlockConfigList.unlockAvatarDic;
			foreach (var kv in corner_dic) {

				nextIndex = kv.Key;
				// The first corner key at or above the max level is the next goal. The bar
				// fraction is the distance from the previous key to the current level over the gap
				// between keys. For example, last 10, next 20 and current 15 give 0.5.
				if (nextIndex >= currentIndex) {
					view.SetNextCorner (kv.Value.pic, localizationService.GetText (kv.Value.desc, nextIndex - currentIndex), (float)(currentIndex - lastIndex) / (float)(nextIndex - lastIndex));
					break;
				} else {
					lastIndex = nextIndex;
				}
			}

			foreach (var kv in avatar_dic) {
				nextIndex = kv.Key;
				// Avatars use a strict comparison, so an avatar that unlocks exactly at the
				// current level is skipped.
				if (nextIndex > currentIndex) {
					view.SetNextAvatar (kv.Value.pic, localizationService.GetText (kv.Value.desc, nextIndex));
					break;
				}
			}
		}
	}
}
