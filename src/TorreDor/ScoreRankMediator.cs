/*
 * A per-level score leaderboard. RefreshView picks the current level, FetchScoreRank serves it
 * from user.scoreRankDic or requests it through pitaya, and ScoreRankFetchOk gives the cached
 * dictionary to the view and pops the view in. Each level maps to a sorted dictionary keyed by
 * 90000000000 minus ten times the score, so ascending key order lists the highest score first.
 * When the server fails or returns nothing, five NPC rows stand in, marked by a null entry under
 * key 0. UpdateSelfScore inserts or raises the local player's row in the cached list.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace TorreDor
{
    public class ScoreRankMediator : ManagedMediator<IScoreRankView>
    {
        /// <summary>
        /// Parallel arrays: one shuffled index picks both a name key and its avatar.
        /// </summary>
        private string[] npcNames = { "sumikko_name_1000", "sumikko_name_2000", "sumikko_name_3000", "sumikko_name_4000", "sumikko_name_5000" };
        private int[] npcHeads = { 2, 6, 3, 4, 5 };

        /// <summary>
        /// The same dictionary as user.scoreRankDic, so cached levels outlive this mediator; keyed
        /// by zero-based level index.
        /// </summary>
        private Dictionary<int, IDictionary<long, PlayerScore>> scoreList;
        /// <summary>
        /// Copied from scoreRankArgs before Reset, because the pop-in may happen later, in the
        /// fetch callback.
        /// </summary>
        private float delayShow;

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public IScoreRankArgs scoreRankArgs { get; set; }

        [Inject]
        public IFacebookService facebook { get; set; }

        [Inject]
        public Pitaya.Services.IPitayaService pitaya { get; set; }

        [Inject]
        public IImageCachingService imageCachingService { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        protected override void WireUp()
        {
            scoreList = user.scoreRankDic;
            view.OnDeleteDone += OnDeleteDone;
            facebook.basicDataService.onBasicDataUpdate += UpdateFBLogin;
            view.onLoginFacebook += OnLoginFacebook;
        }

        protected override void TearDown()
        {
            view.OnDeleteDone -= OnDeleteDone;
            facebook.basicDataService.onBasicDataUpdate -= UpdateFBLogin;
            view.onLoginFacebook -= OnLoginFacebook;
        }

        /// <summary>
        /// Hiding takes two steps: the view animates out and despawns its rows, then raises
        /// OnDeleteDone, which runs the base hide.
        /// </summary>
        protected override void OnHide()
        {
            view.OnDelete();
        }

        private void OnDeleteDone()
        {
            base.OnHide();
        }

        /// <summary>
        /// Any Facebook data update discards every cached level and fetches the current one again.
        /// </summary>
        private void UpdateFBLogin()
        {
            scoreList.Clear();
            FetchScoreRank();
        }

        public override void RefreshView()
        {
            view.Refresh();
            // While both the max and the current level index are below 4, the view is only reset
            // to its hidden position and nothing is fetched.
            if (user.maxLevelIndex < 4 && levelList.currentLevelIndex < 4) return;
            view.userHead = user.head.ToString();
            view.userName = user.userName;
            delayShow = scoreRankArgs.delayShow;
            FetchScoreRank();

            // Runs after FetchScoreRank has read refreshSelf, so the flags apply to this one
            // refresh only.
            scoreRankArgs.Reset();
        }

        private void FetchScoreRank()
        {
            // The cached path updates the player's row only when refreshSelf is set; otherwise the
            // server is asked with a one-based level number.
            if (scoreList.ContainsKey(levelList.currentLevelIndex)) {
                if(scoreRankArgs.refreshSelf)UpdateSelfScore(levelList.currentLevelIndex);
                ScoreRankFetchOk();

            }else {
                pitaya.getLevelScore(levelList.currentLevelIndex + 1, 10, FetchScoreRankCallback);
            }
        }

        private void FetchScoreRankCallback(string json)
        {
            try
            {
                try
                {
                    JSONNode result = JSON.Deserialize(json);
                    // Any status other than 200 falls back to NPC rows for the current level.
                    if (result.GetInt("status") != 200) { AddNPCScoreRank(levelList.currentLevelIndex); ScoreRankFetchOk(); return; }
                    SortedDictionary<long, PlayerScore> newScores = new SortedDictionary<long, PlayerScore>();
                    JSONArray contents = result.GetCollection("content");
                    PlayerScore playerScore = null;
                    int resLevelIndex = -1;
                    int score;
                    Dictionary<int, int> samePoints = new Dictionary<int, int>();
                    foreach (JSONNode res in contents)
                    {
                        score = res.GetInt("score");
                        // Zero scores are dropped; fb_id falls back to uid and avatar to "1".
                        if (score == 0) continue;
                        playerScore = new PlayerScore();
                        playerScore.fb_id = res.GetString("fb_id");
                        //兼容旧数据 防止没有facebook_id 但是有uid
                        if(string.IsNullOrEmpty(playerScore.fb_id)){
                            playerScore.fb_id = res.GetString("uid");
                        }
                        playerScore.name = res.GetString("name");
                        playerScore.score = score;
                        playerScore.avatar = res.GetString("avatar");
                        if (String.IsNullOrEmpty(playerScore.avatar))
                        {
                            playerScore.avatar = "1";
                        }
                        if (resLevelIndex == -1)
                        {
                            // The list is stored under the level reported by the first kept entry,
                            // converted to zero-based; if no entry was kept, the current index is
                            // used.
                            resLevelIndex = res.GetInt("level") - 1;
                        }
                        if (samePoints.ContainsKey(playerScore.score))
                        {
                            samePoints[playerScore.score]++;
                        }
                        else
                        {
                            samePoints[playerScore.score] = 0;
                        }

                        playerScore.self = false;
                        // Ties get decreasing keys through samePoints, so a later tie sorts ahead.
                        // Example: two scores of 1200 get 89999988000 and then 89999987999.
                        newScores[90000000000 - playerScore.score * 10 - samePoints[playerScore.score]] = playerScore;
                    }
                    if (resLevelIndex == -1)
                    {
                        resLevelIndex = levelList.currentLevelIndex;
                    }
                    if (newScores.Count == 0)
                    {
                        AddNPCScoreRank(resLevelIndex);
                    }
                    else
                    {
                        scoreList[resLevelIndex] = newScores;
                        UpdateSelfScore(resLevelIndex);
                    }
                }
                catch (Exception) {
                    // A parse failure yields NPC rows; the outer catch also absorbs exceptions
                    // thrown by ScoreRankFetchOk.
                    AddNPCScoreRank(levelList.currentLevelIndex);
                }
                ScoreRankFetchOk();
            }
            catch (Exception) {
            }
        }

        private void ScoreRankFetchOk()
        {
            // Shows nothing unless the current level is cached. Key 0 exists only in NPC lists,
            // and its presence tells the view to hide the right arrow.
            if (!scoreList.ContainsKey(levelList.currentLevelIndex)) return;
            IDictionary<long, PlayerScore> newScoreDic = scoreList[levelList.currentLevelIndex];
            view.RefreshPlayerRank(newScoreDic, imageCachingService, newScoreDic.ContainsKey(0));
            view.OnPopIn(delayShow);
        }

        private void OnLoginFacebook()
        {
            //是否允许Facebook登陆
            if (settings.IsInWhiteList())
            {
                // Whitelisted users who are logged out get a confirm dialog whose callback logs
                // them in; users outside the whitelist get a one-button notice.
                if (facebook.state == FacebookState.LoggedOut)
                {
                    commonConfirmContext.descLabel = localizationService.GetText("fb_login_notice");
                    commonConfirmContext.icon = "common_icon_error";
                    commonConfirmContext.state = CommonConfirmState.TwoButtonsIcon;
                    commonConfirmContext.callback = () =>
                    {
                        facebook.Login();
                    };
                    managedViewEvent.Dispatch("!ShowCommonView");
                }
            }
            else
            {
                commonConfirmContext.descLabel = localizationService.GetText("common_tips_facebook_unavaliable");
                commonConfirmContext.state = CommonConfirmState.OneButton;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
        }

        //add N 个摩莫(NPC) 得分排名
        private void AddNPCScoreRank(int level)
        {
            // Adds five NPC rows in the order of the level-seeded shuffle, then a null under key 0
            // that marks the list as NPC, then the player's row if the player has a score.
            SortedDictionary<long, PlayerScore> newScores = new SortedDictionary<long, PlayerScore>();
            int[] scores = GetNPCScores(level);
            int[] randomIndex = GetRandomIndex(level);
            int index = 0;
            //Add 5 NPC
            for (int i = 0; i < 5; i++)
            {
                index = randomIndex[i];
                PlayerScore NPC = new PlayerScore();
                NPC.name = localizationService.GetText(npcNames[index]);
                NPC.score = scores[i];
                NPC.avatar = npcHeads[index].ToString();
                NPC.self = false;
                // Ascending scores[i] are paired with shuffled characters, so the same character
                // does not always hold the same place.
                newScores[90000000000 - NPC.score * 10] = (NPC);
            }
            newScores[0] = (null);
            scoreList[level] = newScores;
            UpdateSelfScore(level);
        }

        /// <summary>
        /// Returns without change when the level is not cached, the list is empty, or the player's
        /// stored score is 0. An existing self row is kept if it already has at least userScore;
        /// otherwise it is re-keyed under the new score, and the method returns at once so the
        /// foreach never advances after the edit.
        /// </summary>
        private void UpdateSelfScore(int level)
        {
            if (!scoreList.ContainsKey(level)) return;

            IDictionary<long, PlayerScore> scores = scoreList[level];
            int userScore = user.GetScore(level);
            if (scores == null || scores.Count == 0 || userScore == 0) return;
            foreach (KeyValuePair<long, PlayerScore> score in scores)
            {
                if (score.Value != null && score.Value.self)
                {
                    if (score.Value.score >= userScore)
                    {
                        //不能刷新排名
                        return;
                    }
                    score.Value.score = userScore;
                    long newKey = 90000000000 - userScore * 10;
                    while (scores.ContainsKey(newKey)) newKey--;
                    scores[newKey] = score.Value;
                    scores.Remove(score);
                    return;
                }
            }
            PlayerScore self = new PlayerScore();
            self.name = user.userName;
            self.score = userScore;
            self.self = true;
            if (!String.IsNullOrEmpty(facebook.facebookId))
            {
                self.fb_id = facebook.facebookId;
            }
            long selfKey = 90000000000 - self.score * 10;
            while (scores.ContainsKey(selfKey)) selfKey--;
            scores[selfKey] = self;
        }

        /// <summary>
        /// A deterministic shuffle whose seed depends only on the level, so a level always shows
        /// the same NPC lineup. Example: level 0 gives seed 99 and the swaps 3↔4, 0↔3, 1↔2 and 0↔1,
        /// which yield [2,4,1,0,3].
        /// </summary>
        private int[] GetRandomIndex(int levelNum)
        {
            int seed = (levelNum + 1) * 99;
            int[] array = { 0, 1, 2, 3, 4 };
            int index = 0, temp = 1;
            for (int i = 4; i > 0; i--)
            {
                index = seed % i;
                temp = array[index];
                array[index] = array[i];
                array[i] = temp;
            }
            return array;
        }

        /// <summary>
        /// Scores come from levelList.level's three star thresholds: 1000, 2000 and 3000 give 800,
        /// 1150, 1600, 2300 and 2400. With any other threshold count, all five stay 0.
        /// </summary>
        private int[] GetNPCScores(int levelNum)
        {
            int[] scores = new int[5];
            IList<int> levelScoreRank = levelList.level.starThresholds;
            if (levelScoreRank.Count == 3)
            {
                scores[0] = (int)(levelScoreRank[0] * 0.8f);
                scores[1] = (int)(levelScoreRank[0] * 1.15f);
                scores[2] = (int)(levelScoreRank[1] * 0.8f);
                scores[3] = (int)(levelScoreRank[1] * 1.15f);
                scores[4] = (int)(levelScoreRank[2] * 0.8f);
            }
            return scores;
        }
    }
}
