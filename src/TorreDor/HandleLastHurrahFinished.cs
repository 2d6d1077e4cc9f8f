/*
 * When a round is won, Execute records serial-level progress and passes the raw match score to the
 * per-round passive skill data. It then applies the toys and theme multipliers to score.amount, so
 * the star count and the saved score both use the boosted total. The stars, at least one, go into
 * the round stats and, depending on the level type, into mini-level data or the user's per-level
 * score, stars and new-level markers. It then dispatches the won result, enters the Winning phase
 * with a transition chosen by level type, and fills in the victory view totals. SwitchToPhase
 * either queues the screen event on the main thread, holding the command with Retain until the
 * event is sent, or plays the fly banner and hands the event to the delayed screen flow.
 */
using UnityEngine;

namespace TorreDor
{
    public class HandleLastHurrahFinished : HandleScreenFlow
    {
        [Inject]
        public IScore score { get; set; }

        [Inject]
        public HandleMatchEndSignal handleMatchEnd { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound passiveSkillDataPerRound { get; set; }

        [Inject]
        public DelayScreenFlow delayScreenFlow { get; set; }

        [Inject]
        public PlayUIAnimationSignal playUIAnimationSignal { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public IActivityConfig activity { get; set; }

        public override void Execute()
        {
            if (LevelType.IsSerialLevel(levelList.currentLevelIndex))
            {
                uiState.serialLevel.SetSerialLevelData(levelList.currentLevelIndex, true);
            }

            passiveSkillDataPerRound.AddScore(score);     // 每轮额外加内容里，用的是三消分数，必须在这里计算，不能在后面成就点数后面
            
            // 玩具
            activity.toysScoreUp = false;
            // The flag above is reset on every win so that a previous round's bonus never carries
            // over, and the bonus only applies when the rate is above 1.
            if (activity.toysScoreUpRate > 1)
            {
                // An avatar setting of 0 matches any avatar; otherwise it is compared with the
                // fight avatar ID divided by 1000, so ID 3012 matches setting 3.
                if (activity.toysScoreUpAvatar == 0 || activity.toysScoreUpAvatar == user.avatarData.currentFightAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT)
                {
                    int levelNum = levelList.currentLevelIndex + 1;     // 新的关卡数值还没更新，所以要+1
                    bool inLevelScoreUp = IsLevelInToysScoreup(levelNum);
                    // Example: happinessScore 200 with rate 1.5 gives an extra of (int)(200 * 0.5)
                    // = 100, so the view shows 300 and score.amount also grows by 100.
                    if (inLevelScoreUp) {                        
                        // 计算额外分数
                        int extraScore = (int)(uiState.victoryView.happinessScore * (activity.toysScoreUpRate - 1));
                        uiState.victoryView.happinessScore += extraScore;   // 加在界面上显示
                        score.amount += extraScore;                         // 记录到总分，用于存储记录

                        uiState.victoryView.happinessScoreUpRate = activity.toysScoreUpRate;
                        activity.toysScoreUp = true;
                    }
                }
            }
            
            // 主题
            activity.themeScoreUp = false;
            // The theme rate multiplies the whole score, including any toys extra added above, so
            // the two bonuses stack; 1000 at rate 1.2 becomes 1200, with fractions cut off.
            if (activity.themeScoreUpRate > 1)
            {
                if (activity.themeScoreUpAvatar == 0 || activity.themeScoreUpAvatar == user.avatarData.currentFightAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT)
                {
                    // The check uses the one-based level number, so the bonus covers every level
                    // from themeScoreUpLevel onward.
                    if (activity.themeScoreUpLevel <= levelList.currentLevelIndex + 1)
                    {
                        score.amount = (int)(score.amount * activity.themeScoreUpRate);
                        activity.themeScoreUp = true;
                    }
                }
            }
            
            int stars = levelList.level.GetStarsForScore(score.amount);
            // A won round always records at least one star, even if the score is below the first
            // threshold.
            if (stars < 1) 
            {
                stars = 1;
            }
            roundStats.score = score.amount;
            roundStats.stars = stars;

            // These are cleared first, so Mini levels and types not listed below always leave both
            // at zero.
            user.newLevelIndex = 0;
            user.newLevelStars = 0;

            LevelType.TypeID levelType = LevelType.GetLevelType(levelList.currentLevelIndex);
            if (levelType == LevelType.TypeID.Mini)
            {
                IMiniChar miniChar = miniCharDic.GetMiniCharByLevel(levelList.currentLevelIndex);
                user.miniLevelData.AddMiniLevelScore(miniChar.id, score.amount, -1);
                user.miniLevelData.AddMiniLevelStar(levelList.currentLevelIndex, stars, -1);
            }
            else if (levelType == LevelType.TypeID.Normal || levelType == LevelType.TypeID.Activity ||
                     levelType == LevelType.TypeID.Treasure || levelType == LevelType.TypeID.EventSpecial 
                     || levelType == LevelType.TypeID.Test
                     || levelType == LevelType.TypeID.LongChallenge 
                    || levelType == LevelType.TypeID.Serial)
            {
                // Set only on a first clear of the frontier level (no stars yet and maxLevelIndex
                // not past it); for example, index 9 with maxLevelIndex 9 gives 10.
                user.newLevelIndex = user.GetStars(levelList.currentLevelIndex) == 0 &&
                                     user.maxLevelIndex <= levelList.currentLevelIndex
                                         ? levelList.currentLevelIndex + 1
                                         : 0;
                user.SetScore(levelList.currentLevelIndex, score.amount);
                // oldStars is read before SetStars so that the activity header check below can
                // tell that this is the first clear.
                int oldStars = user.GetStars(levelList.currentLevelIndex);
                bool isRefreshedStars = user.SetStars(levelList.currentLevelIndex, stars);
                int newStars = user.GetStars(levelList.currentLevelIndex);
                // If SetStars reports no change, both markers are cleared, even when a first clear
                // was computed above.
                if (isRefreshedStars)
                {
                    user.newLevelStars = user.GetStars(levelList.currentLevelIndex);
                }
                else
                {
                    user.newLevelIndex = 0;
                    user.newLevelStars = 0;
                }

                // 如果是活动关卡，有抬头提示
                if (LevelType.TypeID.Activity == levelType && activity.eventJumpLevel 
                    && oldStars == 0 && newStars > 0)
                {
                    uiState.victoryView.isNewLevel = true;
                }
            }

            // The won result is dispatched before the phase switch.
            handleMatchEnd.Dispatch(RoundStats.Result.Won);

            LevelType.TypeID type = LevelType.GetLevelType(levelList.currentLevelIndex);
            // Mini levels use the "ShowMiniVictory" transition and the listed types use
            // "RoundFinished"; any other type enters no phase and shows no screen.
            if (type == LevelType.TypeID.Mini)
            {
                this.SwitchToPhase(PhaseType.Winning, GAME_SCREEN_ID, "ShowMiniVictory");
            }
            else if (type == LevelType.TypeID.Normal || type == LevelType.TypeID.Treasure 
                                                     || type == LevelType.TypeID.EventSpecial 
                                                     || type == LevelType.TypeID.Activity
                                                     || levelType == LevelType.TypeID.Test
                                                     || levelType == LevelType.TypeID.Serial 
                                                     || levelType == LevelType.TypeID.LongChallenge)
            {
                this.SwitchToPhase(PhaseType.Winning, GAME_SCREEN_ID, "RoundFinished");
            }


            this.TrackFunnel();
            
            // The totals hold the final score with both bonuses applied and the clamped star
            // count.
            uiState.victoryView.totalScore = score.amount;
            uiState.victoryView.totalStars = stars;
        }

        private void TrackFunnel()
        {
        }

        /// <summary>
        /// The phase is always entered; the screen event is sent as screenId + "!" + transitionId.
        /// </summary>
        protected void SwitchToPhase(PhaseType type, string screenId, string transitionId)
        {
            phases.Enter(type);

            if (settings.skipFlyBanner)
            {
                // Retain keeps the command alive until the queued callback has dispatched the
                // event and called Release; in this branch the ids are not null-checked.
                Retain();
                Loom.QueueOnMainThread(() =>
                {
                    managedViewEvent.Dispatch(screenId + "!" + transitionId);
                    Release();
                }, 1);
            }
            else if (screenId != null && transitionId != null)
            {
                playUIAnimationSignal.Dispatch(UIAnimationID.STAGE_FLY_BANNER);
                delayScreenFlow.Dispatch(screenId + "!" + transitionId);
            }
        }
        
        private bool IsLevelInToysScoreup(int levelNum)
        {
            bool inScoreup = false;
            // Each pair is an inclusive range from Key to Value, so (10, 20) includes both 10 and
            // 20; the scan stops at the first match, and an empty collection gives false.
            foreach (var pair in activity.ToysScoreupLevelPairs)
            {
                if (levelNum >= pair.Key && levelNum <= pair.Value)
                {
                    inScoreup = true;
                    break;
                }
            }
            return inScoreup;
        }
    }
}
