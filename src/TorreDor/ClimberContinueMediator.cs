/*
 * Offers the player a continue after a failed level, or a way to give up. RefreshView fades out
 * the game music, plays the loss sound, and fills the view with the title, the revive price and
 * the objective progress. The view's buttons come back as events. A paid continue is sent through
 * BuyClimberContinueSignal, and its OK signal makes the view play the retry animation, after which
 * "!Resume" is dispatched. Giving up (also reached with Escape) sends HandleGiveUpSignal and then
 * the screen's own "!Quit" event. Hiding destroys the Spine animation and deactivates the view
 * half a second after the Hide animation is triggered.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;
using Pitaya;

namespace TorreDor {
    public class ClimberContinueMediator : ManagedMediator<IClimberContinueView> {

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public HandleGiveUpSignal handleGiveUp { get; set; }

        [Inject]
        public BuyClimberContinueSignal buyClimberContinue { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        [Inject]
        public IBoostsConfig boostsConfig { get; set; }

        [Inject]
        public BuyClimberContinueOKSignal buyClimberContinueOK { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public IActivityConfig activityConfig { get; set; }

        [Inject]
        public IScoreAndObjectivesUpdatedArgs scoreAndObjectivesArgs { get; set; }

        [Inject]
        public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }


        [Inject]
        public ClearFinishedClimbersSignal clearFinishedClimbers { get; set; }

        protected override void WireUp() {
            view.onBuyContinue += BuyContinue;
            view.onContinue += Continue;
            view.onResumeGame += OnResumeGame;

            // The OK listener is added here and removed in TearDown, so each wiring holds exactly
            // one subscription and a purchase triggers a single restart.
            buyClimberContinueOK.AddListener(OnBuyContinueOK);
            base.WireUp();
        }

        protected override void OnEsc() {
            base.OnEsc();
            // Escape behaves like the give-up button.
            view.OnEsc();
        }

        protected override void TearDown() {
            view.onBuyContinue -= BuyContinue;
            view.onContinue -= Continue;
            view.onResumeGame -= OnResumeGame;

            buyClimberContinueOK.RemoveListener(OnBuyContinueOK);
            base.TearDown();
        }

        protected override void OnHide() {
            view.Remove();
            _managedView.TriggerAnimation("Hide", false, null);
            worldMapDragSignal.Dispatch();
            // The view's game object is switched off 0.5 s after the Hide animation is triggered
            // rather than immediately.
            Loom.QueueOnMainThread(() => { ((WireableView)_managedView.currentView).gameObject.SetActive(false); }, 0.5f);
        }

        public override void RefreshView() {
            if (ModelInstance.Instance.levelListService.isInEventMap) {
                // Inside the event map, the music to fade depends on whether the event replaces
                // the normal game music.
                if (activityConfig.eventReplaceMusic) {
                    audioService.FadeOut(MusicStreamId.Chrismas_Game);
                } else {
                    audioService.FadeOut(MusicStreamId.Game);
                }
            } else {
                audioService.FadeOut(MusicStreamId.Game);
            }
            audioService.Play(AudioId.LevelLost, true);
            // The discounted continue price is used whenever the activity has revive discounts
            // enabled.
            int reviveGemCost = activityConfig.discountRevive ? boostsConfig.climberDiscountContinuePrice : boostsConfig.climberContinuePrice;

            if (LevelType.IsEventLevel(levelList.currentLevelIndex)) {
                // Event levels are numbered from the start of the event area: the level whose
                // index equals EVENT_AREAR_START_LEVEL is shown as stage 1.
                view.titleText = localizationService.GetText("summer_event_stage_title", levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL);
            } else {
                view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1);
            }

            // For mini levels this title replaces the one set above; the number is the count of
            // scores already recorded for that mini character plus 1, e.g. 2 recorded scores gives
            // 3.
            if (LevelType.GetLevelType(levelList.currentLevelIndex) == LevelType.TypeID.Mini) {
                int currMiniID = user.miniLevelData.currentMiniID;
                IMiniChar miniChar = miniCharDic.getMiniCharByID(currMiniID);
                int levelIndex = user.miniLevelData.GetLevelScoresByID(miniChar.id).Count + 1;
                view.titleText = localizationService.GetText("minivictory_title", levelIndex.ToString());
            }

            // The price is charged only while reviveTimes is above zero; at 0 or below the view
            // shows "Free". With 2 revives left and the discount on, the discounted price is shown
            // and the discount badge is visible.
            view.SetPrice(user.reviveTimes > 0 ? reviveGemCost : 0, activityConfig.discountRevive);

            view.Init(scoreAndObjectivesArgs.progress);
            view.Refresh();
        }

        private void OnBuyContinueOK() {
            // Plays the retry animation; the view then raises onResumeGame, which leads to
            // OnResumeGame.
            view.Restart();
            this.setCompanionCharacterAnimation.Dispatch("idle", true);
        }

        private void OnResumeGame() {
            audioService.Play(AudioId.NeutralButton, true);
            this.managedViewEvent.Dispatch("!Resume");
        }

        private void Continue() {
            audioService.Play(AudioId.NeutralButton, true);
            // The give-up signal goes out before the quit event, so it is handled before the
            // screen flow leaves the level.
            handleGiveUp.Dispatch();

            LevelType.TypeID type = LevelType.GetLevelType(levelList.currentLevelIndex);
            managedViewEvent.Dispatch(_screenId + "!Quit");
        }

        private void BuyContinue() {
            audioService.Play(AudioId.NeutralButton, true);
            // Only requests the purchase; the continue itself starts when
            // BuyClimberContinueOKSignal calls OnBuyContinueOK.
            buyClimberContinue.Dispatch(true);
        }
    }
}
