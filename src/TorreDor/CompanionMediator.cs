/*
 * Drives the companion skill UI during a round, turning game signals into view updates and view or
 * board input into skill activation. Every UI update refreshes state, charge progress, button and
 * bubble from the shared companion model, and the bubble step may rewrite the companion's current
 * color. Activation moves the companion to Activated and may enter a dedicated phase, and cancel
 * returns it to Ready and ReceivingInput. A board tap or the skill button locks input briefly,
 * then dispatches the activation signal after an optional fly-head delay. Tutorial steps hold back
 * character expressions and postpone the precharge boost until the tutorial is hidden.
 */
using System;
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor {
	public class CompanionMediator : OrientatedMediator<ICompanionView> {
		/// <summary>
		/// Edge flag, so the energy-full sound plays once each time the charge crosses full rather
		/// than on every UI update.
		/// </summary>
		bool _energyFull;
		bool _tutorialActive;
		/// <summary>
		/// Prevents the round's precharge from being applied twice, since both round start and
		/// tutorial hide try to add it.
		/// </summary>
		bool _companionPrechargeGotAdded;
		/// <summary>
		/// Cleared by LockUI and set again by a delayed callback; while it is false, further skill
		/// inputs are ignored.
		/// </summary>
		private bool _isAcceptInput = true;
		/// <summary>
		/// Set at round start from the skill-open level; in this class it only gates the
		/// energy-full sound.
		/// </summary>
		private bool _canUseSkill = false;

		[Inject]
		public ICompanion companion { get; set; }
		[Inject]
		public UpdateGameUISignal updateGameUI { get; set; }
		[Inject]
		public StartGameSignal startGameSignal { get; set; }
		[Inject]
		public GameEndedSignal gameEnded { get; set; }
		[Inject]
		public IGamePhases phases { get; set; }
		[Inject]
		public MarkCompanionTargetsSignal markCompanionTargets { get; set; }
		[Inject]
		public ResetCompanionTargetsSignal resetCompanionTargets { get; set; }
		[Inject]
		public ShowTutorialStepSignal showTutorialStep { get; set; }
		[Inject]
		public SetCompanionCharacterStateSignal setCompanionCharacterStateSignal { get; set; }
		[Inject]
		public ShowCompanionCharacterSignal showCharacterSignal { get; set; }
		[Inject]
		public HideTutorialSignal hideTutorial { get; set; }
		[Inject]
		public ILocalizationService localizationService { get; set; }
		[Inject]
		public IColors colors { get; set; }
		[Inject]
		public ResetHintSignal resetHint { get; set; }
		[Inject]
		public PrepareHintSignal prepareHint { get; set; }
		[Inject]
		public ITutorial tutorial { get; set; }
		[Inject]
		public AdvanceTutorialSignal advanceTutorial { get; set; }
		[Inject]
		public IRoundStats roundStats { get; set; }
		[Inject]
		public ISettings settings { get; set; }
		[Inject]
		public IObjectives objectives { get; set; }
		[Inject]
		public ILevel level { get; set; }
		[Inject]
		public IBoard board { get; set; }
		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }
		[Inject]
		public ISkillDic skillDic { get; set; }
		[Inject]
		public SetBackgroundColorSignal setBackgroundColor { get; set; }
		[Inject]
		public ILevelList levelList { get; set; }
		[Inject]
		public IAudioService audioService{ get; set; }
		[Inject]
		public HandleWinSignal handleWinGame{ get; set; }
		[Inject]
		public HandleLossSignal handleLossSignal{ get; set; }
		[Inject]
		public ActivateCompanionSignal activateCompanion{ get; set; }
		[Inject]
		public MissionDoneSignal missionDone{ get; set; }
		[Inject]
		public ICurrentMove move{ get; set; }
		[Inject]
		public ComboSignal comboSignal{ get; set; }
		[Inject]
		public PlayUIAnimationSignal playUIAnimationSignal{ get; set; }
		[Inject]
		public CompanionSkilltInputSignal companionSkillInputSignal{ get; set; }
		[Inject]
		public TutorialGemSwapSignal tutorialGemSwapSignal{ get; set; }
		[Inject]
		public SetSelectionSignal setSelection{ get; set; }
		[Inject]
		public TrackFunnelSignal trackFunnel{get;set;}
		[Inject]
		public IItemHelper itemHelper{get;set;}
		[Inject]
		public BuyExtraMovesOKSignal buyExtraMovesOK{get;set;}
		[Inject]
		public BuyClimberContinueOKSignal buyClimberContinueOK{get;set;}
		[Inject]
		public ResumeGameSignal resumeGame{get;set;}
		[Inject]
		public PauseGameSignal pauseGame{get;set;}
		[Inject]
		public IUser user{get;set;}
		[Inject]
		public PostResumeGameSignal postResumeGame{get;set;}

        public override void OnRegister () {
			updateGameUI.AddListener (OnUIUpdate);
			showTutorialStep.AddListener (OnShowTutorialStep);
			hideTutorial.AddListener (OnHideTutorial);
			startGameSignal.AddListener (OnRoundStart);
			gameEnded.AddListener (OnGameEnded);
            comboSignal.AddListener (OnCombo);
            companionSkillInputSignal.AddListener (OnCompanionSkillInput);
            // Win, pause and loss silence the progress view. Resume unsilences it at once, while
            // buying extra moves or a climber continue unsilences it after a delay.
            handleWinGame.AddListener (OnQuiet);
            pauseGame.AddListener (OnQuiet);
            handleLossSignal.AddListener (OnLoss);
			buyExtraMovesOK.AddListener (OnDelayUnQuiet);
			buyClimberContinueOK.AddListener (OnDelayUnQuiet);
			resumeGame.AddListener (OnUnQuiet);
			postResumeGame.AddListener (OnPostUnquit);
			base.OnRegister ();
		}

        public override void OnRemove () {
			updateGameUI.RemoveListener (OnUIUpdate);
			showTutorialStep.RemoveListener (OnShowTutorialStep);
			hideTutorial.RemoveListener (OnHideTutorial);
			startGameSignal.RemoveListener (OnRoundStart);
			gameEnded.RemoveListener (OnGameEnded);
            comboSignal.RemoveListener (OnCombo);
            companionSkillInputSignal.RemoveListener (OnCompanionSkillInput);
            handleWinGame.RemoveListener (OnQuiet);
            pauseGame.RemoveListener (OnQuiet);
            handleLossSignal.RemoveListener (OnLoss);
			buyExtraMovesOK.RemoveListener (OnDelayUnQuiet);
			buyClimberContinueOK.RemoveListener (OnDelayUnQuiet);
			resumeGame.RemoveListener (OnUnQuiet);
			postResumeGame.RemoveListener (OnPostUnquit);
			base.OnRemove ();
		}

		protected override void WireUp() {
			view.activateCompanion += OnActivating;
			view.cancelCompanion += OnCancel;
			view.activateCompanionSkill += ActivateCompanionSkill;
			view.companionProgressView.characterAnimationStateChanged += OnCharacterStateChange;
			base.WireUp();
		}

		protected override void TearDown() {
			view.activateCompanion -= OnActivating;
			view.cancelCompanion -= OnCancel;
			view.activateCompanionSkill -= ActivateCompanionSkill;
			view.companionProgressView.characterAnimationStateChanged -= OnCharacterStateChange;
			base.TearDown();
		}

		#region Coroutines

		/// <summary>
		/// Takes the input lock for delayTime seconds and returns whether it got it. A second call
		/// before the queued reset returns false. With the fly-head flag set (3 plus 0.5 seconds),
		/// a double tap within 3.5 seconds activates only once.
		/// </summary>
		protected bool LockUI(float delayTime) {
			if (_isAcceptInput) {
				_isAcceptInput = false;

				Loom.QueueOnMainThread(()=>{
					_isAcceptInput = true;
				}, delayTime);

				return true;
			}

			return false;
		}

		#endregion

		#region Signal handler

		private void OnLoss(LossReasonId lossReasonId){
			view.companionProgressView.quiet = true;
		}

		private void OnQuiet(){
			view.companionProgressView.quiet = true;
		}

		private void OnUnQuiet(){
			view.companionProgressView.quiet = false;
		}

		private void OnPostUnquit(){
			OnUIUpdate ();
		}

		/// <summary>
		/// Unsilences 2.5 seconds later rather than at once.
		/// </summary>
		private void OnDelayUnQuiet(){
			Loom.QueueOnMainThread(() => {
				view.companionProgressView.quiet = false;
			}, 2.5f);
		}

		private void OnCompanionSkillInput(int index) {
            // Checked before the state, so an invalid cell is rejected even when the companion is
            // not Activated.
            if (!CanPlaceSpecial(index)) {
                return;
            }
			if (companion.state == CompanionState.Activated){

				// Color-collect companions skip the input-blocking check; every other type needs a
				// cell without an InputBlocking component.
				if(level.companionType == CompanionTypeId.ColorCollect || !HasComponent(CId.InputBlocking, index)){

					float bubbleDelayTime = 0;
					// With the fly-head flag on, activation waits 3 seconds so the fly-head UI
					// animation can play first.
					if (settings.companionSkillFlyHeadFlag > 0) {
						bubbleDelayTime = 3f;
					}

					if (!LockUI (bubbleDelayTime + 0.5f))
						return;

					if (settings.companionSkillFlyHeadFlag > 0) {
						playUIAnimationSignal.Dispatch (UIAnimationID.STAGE_COMPANION_FLY_HEAD);
					}
					// Hides the bubble at once, before the delayed activation fires.
					view.ShowBubble (false, "", true, "", false);

					Loom.QueueOnMainThread (() => {
						ResetSelection ();
						activateCompanion.Dispatch (index);

						if(levelList.currentLevelIndex + 1 == 12)
							trackFunnel.Dispatch(1203, "used skill of level 12");

						// Integer division rounds the avatar ID down to a multiple of 1000; for
						// example, 2305 becomes 2000.
						missionDone.Dispatch(new MissionVO(11, user.avatarData.currentFightAvatarID / 1000 * 1000));
						// Only the tap path tells the tutorial about the swap; the button path in
						// ActivateCompanionSkill does not.
						if (tutorial.isActive) {
							tutorialGemSwapSignal.Dispatch ();
						}
					}, bubbleDelayTime);
				}
			}
		}

        /// <summary>
        /// Skills with a selection value above zero need at least one item with Hitpoints at the
        /// cell, and they skip the blocking test. Other skills accept any cell that is neither
        /// blocking nor glue.
        /// </summary>
        private bool CanPlaceSpecial(int index) {
            int skillid = companion.skillID;
            ISkill skill = skillDic.getSkillByID(skillid);
            if (skill.selection > 0) {
                var items = board.GetItemsAt(index);
                bool ret = false;
                foreach (var item in items) {
                    ret |= item.HasComponent(CId.Hitpoints);
                }
                return ret;
            }

            if (itemHelper.IsBlockingOrGlue(index)) {
                return false;
            }
            return true;
        }

        private void ResetSelection() {
            SetSelectionLayer(move.origin);
            move.target = -2; 
        }

        protected void SetSelectionLayer(int itemIndex, bool selected = false) {
            setSelection.Dispatch(itemIndex, selected);
        }

		private bool HasComponent(int compId, int index){
			IList<Entity> entities = board.GetItemsAt (index);
			return FindByComponent (entities, compId) != null;
		}
		/// <summary>
		/// Returns the first entity in list order that has the component, or null when none does or
		/// the list is empty.
		/// </summary>
		protected Entity FindByComponent(IList<Entity> entities, int compTypeId) {
			for(int i = entities.Count,j = 0; j < i; j++) {
				Entity entity = entities[j];
				if(entity.HasComponent(compTypeId))
					return entity;
			}
			return null;
		}

		private void AddPrechargeBoost(){
			// Only a positive precharge is applied, and only once per round; the state is forced
			// to Charging before charging.
			if (roundStats.companionPrecharge > 0 && _companionPrechargeGotAdded == false) {
				Log.Info("____Precharge Companion: " + roundStats.companionPrecharge);
				companion.state = CompanionState.Charging;
				companion.Charge (roundStats.companionPrecharge);
				_companionPrechargeGotAdded = true;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// The view state is updated before progress, button and bubble, and ShowBubble may change
		/// the companion's current color.
		/// </summary>
		private void OnUIUpdate(){
			UpdateCompanionState ();
			ShowProgress ();
			ShowButton ();
			ShowBubble ();
		}

		private void OnRoundStart(){

			_companionPrechargeGotAdded = false;
			// Without tutorial steps, the precharge and the bottom character come at once; with
			// steps, OnHideTutorial adds the precharge later.
			if(tutorial.hasSteps==false) {
				AddPrechargeBoost();
				showCharacterSignal.Dispatch(CharacterPosition.bottom, 0f, null);
			}

			_energyFull = false;
			view.Show ();
			view.StartRound ();
			// The skill stays disabled while the level index is below the open level minus one.
			// With open level 5, index 3 gives 4 > 3 and disables it, while index 4 enables it.
			if (settings.avatar_skill_open_level - 1 > levelList.currentLevelIndex) {
				_canUseSkill = false;
				view.SetCompanionSkill (false);
			}else {
				_canUseSkill = true;
				view.SetCompanionSkill (true);
			}
		}

		private void OnGameEnded(){
			showCharacterSignal.Dispatch(CharacterPosition.off, 0f, null);
			view.Hide ();
			companion.Reset ();
		}

		private void OnShowTutorialStep(TutorialViewData data) {
			// True while the tutorial has a current step, and it stays true until OnHideTutorial.
			_tutorialActive = tutorial.GetCurrentStep() != null;
		}

		private void OnHideTutorial() {
			if(_tutorialActive) {
				view.Show();
				_tutorialActive = false;
				// Replays the character state that OnCharacterStateChange held back during the
				// tutorial, then applies any precharge skipped at round start.
				OnCharacterStateChange(view.companionProgressView.currentCharacterState);
                AddPrechargeBoost();
			}
		}

		#endregion

		#region Update UI

		private void UpdateCompanionState(){
			view.UpdateState (companion.state);
		}

		private void ShowProgress(){
			bool weHaveProgress = false;
			float chargingValue;
			// The states listed below show the charge level; every other state shows zero.
			switch (companion.state){
			    case CompanionState.Charging:
			    case CompanionState.FullyCharged:
			    case CompanionState.Ready:
			    case CompanionState.Activated:
			    case CompanionState.Running:
				    weHaveProgress = true;
				    break;
			}
			chargingValue = weHaveProgress ? companion.chargeLevel : 0;

			view.ShowProgress (weHaveProgress, chargingValue);


			// For example, a charge rising from 0.9 to 1.0 plays the sound once. It plays again
			// only after the charge falls below 1 and rises again.
			if(chargingValue >= 1){
				if (_energyFull == false) {
					_energyFull = true;
					if(_canUseSkill)
						audioService.Play(AudioId.EnergyFull);
				}
			}else{
				_energyFull = false;
			}
		}

		private void ShowButton(){
			// The button shows only when the companion is Ready and the game is waiting for player
			// input.
			bool show = companion.state == CompanionState.Ready && phases.currentType == PhaseType.ReceivingInput;
			view.ShowButton(show);
		}

		private void ShowBubble(){

			bool isTutStep = tutorial.GetCurrentStep () != null;
			bool activated = companion.state == CompanionState.Activated;

			string descriptionText = "";
			bool cancelable = companion.isCancelable;

			if (activated) {
				//Color replacement mechinism
				ColorId correctColor = ReplaceColorIfNotPresentAndNeededAndOnBoard();
				// Stored back on the companion, so the activated skill and later updates use the
				// replaced color.
				companion.currentColor = correctColor;

				string correctColorSprite = colors.GetSpriteId(correctColor);
				if (companion.movesAmount > 0) {
					descriptionText = localizationService.GetText(companion.descriptionLocalizationKey);
				}else {
					descriptionText = localizationService.GetText(companion.descriptionLocalizationKey);
				}
				// Cancel is offered only if the companion allows it and is not Running.
				cancelable &= companion.state != CompanionState.Running;

				// Skill 1 gets the color sprite ID, prefixed with "#", as a text argument.
				if(companion.skillID == 1){
					descriptionText = localizationService.GetText(companion.descriptionLocalizationKey, "#"+correctColorSprite);				
				}
			}else if (companion.state == CompanionState.Running) {
				view.movesCount = companion.remainingMoves;
			}
				

			// During a tutorial step the bubble is left as it is.
			if (!isTutStep) {
				int skillid = companion.skillID;
				ISkill skill = skillDic.getSkillByID(skillid);
				// Skills with a selection value above zero get the fade; all others pass noFade as
				// true.
				bool noFade = (skill.selection > 0 ? false : true);

				view.ShowBubble(activated, descriptionText, cancelable, skill.icon, noFade);
			}
		}

		/// <summary>
		/// Returns the correct ColorId
		/// First, check if the currently selected color is in the next colorCollect objective and still present on the board 
		/// Second, check if any other color is in the next colorCollect objective and still present on the board 
		/// Third, check if the currently selected color is present on the board 
		/// Fourth, take any color present on the board 
		/// Otherwise, returns the currently selected color
		/// </summary>
		ColorId ReplaceColorIfNotPresentAndNeededAndOnBoard(){
			// Colors are replaced only for the ColorChanger companion type; other types keep the
			// current color.
			if (level.companionType == CompanionTypeId.ColorChanger) {
				ColorId currentColor = companion.currentColor;

				// check if the currently selected color is in the next colorCollect objective and still present on the board 
				if (IsNeededInObjectives (currentColor)) {
					return currentColor;
				}

				// check if any other color is in the next colorCollect objective and still present on the board 
				IDictionary<ColorId, int> colorCountsOnBoard = GetColorCountsOnBoard();
				// When several colors qualify, the one returned depends on the dictionary's
				// enumeration order, not on the counts.
				foreach (KeyValuePair<ColorId, int> colorCounts in colorCountsOnBoard) {
					ColorId key = colorCounts.Key;
					if (IsNeededInObjectives (key)) {
						return key;
					}
				}

				// check if the currently selected color is present on the board 
				if (colorCountsOnBoard.ContainsKey (currentColor)) {
					return currentColor;
				}

				// check if any color the level contains is present on the board 
				foreach (KeyValuePair<ColorId, int> colorCounts in colorCountsOnBoard) {
					ColorId key = colorCounts.Key;
					if (colorCountsOnBoard.ContainsKey (key)) {
						return key;
					}
				}
			}

			return companion.currentColor;
		}

		bool IsNeededInObjectives(ColorId colorId){
			IList<ColorWinningCondition> colorWinningConditions = level.colorWinningConditions;
			int colorCount = objectives.GetColorCount (colorId);
			foreach (ColorWinningCondition colorWinningCondition in colorWinningConditions) {
				foreach (ColorId colorObjectiveColor in colorWinningCondition.colors) {
					if (colorObjectiveColor == colorId) {
						// Decided by the first condition that lists the color. For example, amount
						// 20 with 15 already counted returns true, and with 20 counted returns
						// false.
						return colorWinningCondition.amount > colorCount;
					}
				}
			}
			return false;
		}

		IDictionary<ColorId, int> GetColorCountsOnBoard(){
			IDictionary<ColorId,int> colorCountsOnBoard = new Dictionary<ColorId,int> ();

			// Counts only item-layer entities that carry an ItemColor component, so the dictionary
			// holds only colors with at least one item.
			for(int boarditem = 0; boarditem < board.count; boarditem++) {
				Entity item = board.GetItemAt(LayerId.Items, boarditem);
				if (item.HasComponent (CId.ItemColor)) {
					ColorId colorId = item.GetComponent<ItemColor>(CId.ItemColor).id;
					if (!colorCountsOnBoard.ContainsKey (colorId)) {
						colorCountsOnBoard [colorId] = 0;
					}
					colorCountsOnBoard [colorId]++;
				}
			}

			return colorCountsOnBoard;
		}

		#endregion

		#region Activating

		private void OnActivating() {
			// Ignored outside the ReceivingInput phase, so activation can only start while the
			// game waits for input.
			if (phases.currentType != PhaseType.ReceivingInput)
				return;

			companion.state = CompanionState.Activated;

			// Input type 0 enters the ActivatingCompanion phase and greys the background to half
			// intensity; OnCancel restores it to white.
			if( companion.inputType == 0 ) {
				phases.Enter( PhaseType.ActivatingCompanion );
				setBackgroundColor.Dispatch(new Alsanor.Utils.Math.Vector4<float>(){ r = 0.5f, g = 0.5f, b = 0.5f, a = 1 });
			}
			advanceTutorial.Dispatch();
			resetHint.Dispatch();
			// Dispatching updateGameUI reruns OnUIUpdate here, which now shows the Activated
			// bubble.
			updateGameUI.Dispatch();
			markCompanionTargets.Dispatch();
			passiveSkillDataPerRound_Game.FreezeMoveByCompanion ();
		}

		private void ActivateCompanionSkill(){
			if(companion.state == CompanionState.Activated) {
				float bubbleDelayTime = 0;
				if (settings.companionSkillFlyHeadFlag > 0) {
					bubbleDelayTime = 3f;
				}
				if (!LockUI (bubbleDelayTime + 0.5f))
					return;

				if (settings.companionSkillFlyHeadFlag > 0) {
					playUIAnimationSignal.Dispatch (UIAnimationID.STAGE_COMPANION_FLY_HEAD);
				}
				view.ShowBubble (false, "", true, "", false);
				Loom.QueueOnMainThread (() => {
					// Unlike the board-tap path, the target cell comes from the board rather than
					// the player, and the selection is not reset.
					int position = board.FindFirstCanPlaceSpecial ();

					activateCompanion.Dispatch(position);

					if (levelList.currentLevelIndex + 1 == 12)
						trackFunnel.Dispatch (1203, "used skill of level 12");

					missionDone.Dispatch (new MissionVO (11, user.avatarData.currentFightAvatarID / 1000 * 1000));
				}, bubbleDelayTime);
			}
		}		

		#endregion

		#region Cancel

		private void OnCancel() {
			
			setBackgroundColor.Dispatch(new Alsanor.Utils.Math.Vector4<float>(){ r = 1, g = 1, b = 1, a = 1 });
			resetCompanionTargets.Dispatch();
			companion.state = CompanionState.Ready;
			// Returning to ReceivingInput together with Ready lets OnActivating accept the next
			// activation.
			phases.Enter( PhaseType.ReceivingInput );

			prepareHint.Dispatch();

			OnUIUpdate();
		}

		#endregion

		#region Character

		private void OnCharacterStateChange(CharacterState state) {
			// While a tutorial step is active, expressions are not forwarded; OnHideTutorial
			// replays the latest one.
			if(!_tutorialActive) {
				setCompanionCharacterStateSignal.Dispatch(state, false);
			}
		}

		#endregion

		#region Combo

		void OnCombo( int num ) {
			view.SetCombo( num );
		}

		#endregion
	}
}
