/*
 * Starts a round. It retains itself so the command stays alive until a delayed tutorial step runs
 * on the main thread and releases it. In the meantime it stamps and saves the user's last match
 * time, sends tracking events and initialises the score and objective UI animation. It then enters
 * input receiving, announces the start, applies passive skills and boss adjustments, plays the
 * stage fly-in animation, enables input and refreshes the UI.
 */
using strange.extensions.command.impl;
using calmefen.Base;
using System.Collections.Generic;
using calmefen;

namespace TorreDor
{
    public class StartGame : Command
    {
        [Inject]
        public InitInputSignal initInput { get; set; }

        [Inject]
        public TrackSignal track { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public EnterReceivingInputSignal enterReceivingInput { get; set; }

        [Inject]
        public GameStartedSignal gameStarted { get; set; }

        [Inject]
        public AdvanceTutorialSignal advanceTutorial { get; set; }

        [Inject]
        public PassiveSkillModifyItemSignal passiveSkillModifyItem { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound passiveSkillDataPerRound { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IBoss boss { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }

        [Inject]
        public PlayUIAnimationSignal playUIAnimationSignal { get; set; }

        [Inject]
        public InitUIAniScoreAndObjectivesSignal initUIAniScoreAndObjectives { get; set; }

        [Inject]
        public InitCompanionFlyHead initCompanionFlyHead { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IScore score { get; set; }

        [Inject]
        public ILevel levelConfig { get; set; }

        [Inject]
        public IColors colors { get; set; }

        public override void Execute()
        {
            // Retain stops StrangeIoC from releasing the command when Execute returns, and the
            // Release in StartTutorial ends it. Both calls must stay paired.
            Retain();
            
            // 開局教學延遲顯示
            Loom.QueueOnMainThread(StartTutorial, 3.4f);

            // The match start time is stored and saved before the rest of start-up runs.
            user.lastMatchAt = Alsanor.ThreadSafe.Time.EpochTime();
            saveUser.Dispatch(false);

            TrackStartOfRound();
            InitUIAnimationObjective();
            enterReceivingInput.Dispatch();
            gameStarted.Dispatch();
            passiveSkillModifyItem.Dispatch();
            passiveSkillDataPerRound.UpdateBossAtStart(board, boss, objectives);
            playUIAnimationSignal.Dispatch(UIAnimationID.STAGE_FLY_ITEM);
            // Because the game mode is still StartUp here on a fresh round, InitInput only
            // switches it to Running and does not advance the tutorial.
            initInput.Dispatch();
            updateGameUI.Dispatch();
        }

        private void InitUIAnimationObjective()
        {
            // The UI animation starts from the current score, moves and objective counts.
            IList<ObjectiveProgress> progresses = CalcProgressInfo();
            float roundProgress = round.progress;

            initUIAniScoreAndObjectives.Dispatch(progresses, roundProgress, score);
            initCompanionFlyHead.Dispatch(0);
        }

        /// <summary>
        /// Lists only one kind of objective. A minimum score takes precedence over moves-over,
        /// which takes precedence over item and colour targets. With none of these, the list is
        /// empty.
        /// </summary>
        private IList<ObjectiveProgress> CalcProgressInfo()
        {
            IList<ObjectiveProgress> progress = new List<ObjectiveProgress>();
            if (levelConfig.minScoreWinningCondition > 0)
            {
                var scoreObj = new ObjectiveProgress(score.amount, levelConfig.minScoreWinningCondition);
                scoreObj.objectives.Add("score");
                progress.Add(scoreObj);
            }
            else if (levelConfig.movesOver)
            {
                // Shows moves made against the level's move limit, with the label hidden.
                var movesOverObj = new ObjectiveProgress(round.moves, levelConfig.maxMoves);
                movesOverObj.objectives.Add("movesOver");
                movesOverObj.isHideLabel = true;
                progress.Add(movesOverObj);
            }
            else if (levelConfig.typeWinningConditions.Count > 0 || levelConfig.colorWinningConditions.Count > 0)
            {
                foreach (var entry in levelConfig.typeWinningConditions)
                {
                    int current = objectives.GetTypeCount(entry.Key);
                    // Item targets add the round's extra requirement for that type. For example, a
                    // base of 10 with 2 extra gives a target of 12.
                    int target = entry.Value + round.GetExtraWinningCondition(entry.Key);
                    var itemObjective = new ObjectiveProgress(current, target, entry.Key);
                    progress.Add(itemObjective);
                }
                foreach (var entry in levelConfig.colorWinningConditions)
                {
                    int current = objectives.GetColorCount(entry.colors);
                    int target = entry.amount;
                    var colorObjective = new ObjectiveProgress(current, target, entry.colors, colors);
                    progress.Add(colorObjective);
                }

            }
            return progress;
        }

        /// <summary>
        /// Queued from Execute with a 3.4 delay on the main thread. It ends the command's retained
        /// lifetime.
        /// </summary>
        void StartTutorial()
        {
            advanceTutorial.Dispatch();
            Release();
        }

        void TrackStartOfRound()
        {
            track.Dispatch(TrackingCallId.StartOfRound);

            // Funnel steps cover indices 0 to 36. For example, index 4 gives level 5, step 500 and
            // the text "start of level 5".
            if (levelList.currentLevelIndex <= 36) // max no. of pre-defined funnel level
            {
                var level = levelList.currentLevelIndex + 1;
                var stepId = level * 100;
                var stepDesc = "start of level " + level;
                trackFunnel.Dispatch(stepId, stepDesc);
            }
        }
    }
}
