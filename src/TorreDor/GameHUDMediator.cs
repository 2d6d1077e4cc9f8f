/*
 * Connects the in-game HUD view to game signals. WireUp subscribes handlers to signals and to the
 * view's pause and star events, and TearDown removes the same set. Each handler shapes data before
 * it reaches the view: localized texts, the moves counter and its warning colour, the remaining
 * count of each objective, star thresholds and a score passed through the passive skill data.
 * Pausing, by button or Esc, plays a sound, dispatches pauseGame and raises a managed view event.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class GameHUDMediator : ManagedMediator<IGameHUDView>
	{
		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public PauseGameSignal pauseGame { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public MovesUpdatedSignal movesUpdated { get; set; }

		[Inject]
		public AddMovesFlyUISignal addMovesFlyUI { get; set; }

		[Inject]
		public ScoreAndObjectivesUpdatedSignal scoreAndObjectivesUpdated { get; set; }

		[Inject]
		public InitScoreAndObjectivesSignal initScoreAndObjectives { get; set; }

		[Inject]
		public StartGameSignal startGameSignal { get; set; }

		[Inject]
		public ShowHintMessageSignal showHintMessageSignal { get; set; }
		
		[Inject]
		public IPassiveSkillDataPerRound passiveSkillData { get; set; }
		
		[Inject]
		public PlayOutMovesSignal playMovesAnimation { get; set; }

		[Inject]
		public PlayUIAnimationSignal playUIAnimationSignal { get; set; }

		[Inject]
		public StartLastHurrahSignal startLastHurrah { get; set; }
		
		[Inject]
		public TurnEndSignal turnEndSignal { get; set; }
		
		[Inject]
		public HideHitMessageSignal hideHitMessagSignal { get; set; }

		/// <summary>
		/// Every listener added here must also be removed in TearDown, or handlers keep firing
		/// after the mediator is gone.
		/// </summary>
		protected override void WireUp ()
		{
			movesUpdated.AddListener(OnMovesUpdated);
			scoreAndObjectivesUpdated.AddListener(OnScoreAndObjectivesUpdated);
			initScoreAndObjectives.AddListener(OnInitScoreAndObjectives);
			startGameSignal.AddListener(OnStartGame);
			showHintMessageSignal.AddListener(OnShowHintMessage);
			playMovesAnimation.AddListener(OnPlayOutMoveAnimation);
			view.onPause += OnPause;
			view.onNewStarActivate += OnNewStarActivate;
			startLastHurrah.AddListener(OnStartLastHurrah);
			turnEndSignal.AddListener(RefreshStars);
			hideHitMessagSignal.AddListener(OnHideHintMessage);
			addMovesFlyUI.AddListener(OnAddMovesFlyUI);
			base.WireUp();
		}

		protected override void TearDown ()
		{
			movesUpdated.RemoveListener(OnMovesUpdated);
			scoreAndObjectivesUpdated.RemoveListener(OnScoreAndObjectivesUpdated);
			initScoreAndObjectives.RemoveListener(OnInitScoreAndObjectives);
			startGameSignal.RemoveListener(OnStartGame);
			showHintMessageSignal.RemoveListener(OnShowHintMessage);
			playMovesAnimation.RemoveListener(OnPlayOutMoveAnimation);
			startLastHurrah.RemoveListener(OnStartLastHurrah);
			hideHitMessagSignal.RemoveListener(OnHideHintMessage);
			turnEndSignal.RemoveListener(RefreshStars);
			addMovesFlyUI.RemoveListener(OnAddMovesFlyUI);
			view.onPause -= OnPause;
			view.onNewStarActivate -= OnNewStarActivate;
			base.TearDown();
		}

		void OnAddMovesFlyUI(Vector3 pos, int moves, IRound round, UpdateGameUISignal updateGameUI)
		{
			view.AddMovesFlyUI(pos, moves, round, updateGameUI);
		}

		void OnHideHintMessage()
		{
			view.HideHitMessage();
		}

		protected override void OnHide ()
		{
			view.Remove();
		}

		protected override void OnEsc ()
		{
			base.OnEsc();			
			// Esc pauses only when the screen stack string equals exactly "Game|GameHUD".
			if( uiFlow.screenStack.Equals("Game|GameHUD") ) {
				OnPause();
			}
		}

		void OnShowHintMessage(string text, HintMessageType type)
		{
			view.ShowHintMessage(text, type);
		}

		public override void RefreshView()
		{
			view.movesText = localizationService.GetText("ui_gamehud_move");
			view.movesText_s = localizationService.GetText("ui_gamehud_move_s");
			// With no bonus item the view gets empty strings and rarity 0.
			if(passiveSkillData.bonusItem != null) {
				view.SetBonusItem(passiveSkillData.bonusItem.item_icon, passiveSkillData.bonusItem.item_name, passiveSkillData.bonusItem.rare);
			} else {
				view.SetBonusItem("", "", 0);
			}
			
			view.Refresh();
		}

		void OnStartGame()
		{
			var thousandsSeparatorString = localizationService.GetText("thousands_separator");
			var level = levelList.level;
			IList<int> thresholds = level.starThresholds;
			// A missing list or one with fewer than three thresholds falls back to 1000/2000/3000;
			// longer lists are passed unchanged.
			if(level.starThresholds == null || level.starThresholds.Count < 3) {
				thresholds = new int[]{1000, 2000, 3000};
			}
			view.Init(thresholds, thousandsSeparatorString);
		}

		void OnPause()
		{
			audioService.Play(AudioId.NeutralButton);
			pauseGame.Dispatch();
			// The managed event name is the screen id followed by "!Pause".
			managedViewEvent.Dispatch(_screenId + "!Pause");
		}

		void OnNewStarActivate(int starNum)
		{
			// The star number is cast straight to UIAnimationID, so the enum values must line up
			// with star numbers.
			UIAnimationID animationId = (UIAnimationID)starNum;
			playUIAnimationSignal.Dispatch(animationId);
		}


		void OnMovesUpdated(int movesLeft)
		{
			// Negative counts show "-" and are never red; with movesLeftWarning 5, a count of 5 is
			// red, 6 is not, and -1 is not.
			var movesLeftString = movesLeft < 0 ? "-" : movesLeft.ToString();
			var red = movesLeft <= settings.movesLeftWarning && movesLeft >= 0;
			view.RefreshMoves(movesLeftString, red, movesLeft);
		}

		void OnScoreAndObjectivesUpdated(IList<ObjectiveProgress> progress, float completionPercentage, IScore score)
		{
			// completionPercentage is not used; updates animate, while the init path below does
			// not.
			ScoreAndObjectivesUpdated(progress, score);
		}

		void OnInitScoreAndObjectives(IList<ObjectiveProgress> progress, float completionPercentage, IScore score)
		{
			ScoreAndObjectivesUpdated(progress, score, false);
		}

		private void ScoreAndObjectivesUpdated(IList<ObjectiveProgress> progress, IScore score, bool animated = true)
		{
			foreach (var item in progress) {
				// Remaining is target minus collected; target 20 with 12 collected shows "8", and
				// a met or exceeded objective shows nothing.
				var objectiveToBeCompleted = item.target - item.collected;
				item.displayText = (objectiveToBeCompleted > 0) ? objectiveToBeCompleted.ToString() : "";
			}
			view.progress = progress;
			// The shown score is score.amount passed through GetRTScore; an error is logged when
			// both are positive and their ratio exceeds 10.
			var finalScore = passiveSkillData.GetRTScore(score.amount);
			view.RefreshScoreAndObjectives(finalScore, animated);
			if(finalScore > 0 && score.amount > 0 && finalScore/score.amount > 10) {
				Debug.LogError("PassSkillData.GetRTScore Error");
			}
		}

		void RefreshStars()
		{
			view.RefreshStars();
		}
		
		public void OnPlayOutMoveAnimation(int leftMoves)
		{
			view.PlayOutMoveAniamtion(leftMoves);
			// The countdown sound is queued through Loom with a 0.15 delay after the view
			// animation starts.
			Loom.QueueOnMainThread(() => { audioService.Play(AudioId.Countdown); }, 0.15f);
		}

		private void OnStartLastHurrah()
		{
			// The pause button is hidden once the last hurrah starts.
			view.HidePause();
		}
	}
}
