/*
 * Runs the lost-level screen: RefreshView stops the game music, plays the loss sound and picks a
 * revive package from how many revives were already bought this round. It then fills the view's
 * title, prices, goals and win-streak widgets, and decides whether to offer the super-revive
 * roulette. View events come back through the handlers wired in WireUp. A plain buy dispatches
 * BuyExtraMovesSignal. The super path charges in BuySuperCheckMoney, rolls the buff in StartSpin,
 * and dispatches the super signal once the view's roulette finishes. BuyExtraMovesOKSignal starts
 * the view's retry sequence, which ends in "!Resume"; Continue gives up the level.
 */
using Pitaya.Services;
using System;
using System.Collections.Generic;

namespace TorreDor
{
    public class ExtraMovesMediator : ManagedMediator<IExtraMovesView>
    {
        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IScoreAndObjectivesUpdatedArgs scoreAndObjectivesArgs { get; set; }

        [Inject]
        public HandleGiveUpSignal handleGiveUp { get; set; }

        /// <summary>
        /// The plain buy path carries isTicket. The super signal is dispatched only after the
        /// roulette animation has ended.
        /// </summary>
        [Inject]
        public BuyExtraMovesSignal buyExtraMoves { get; set; }
        [Inject]
        public BuyExtraMovesSuperSignal buyExtraMovesSuper { get; set; }
        [Inject]
        public IBoostsConfig boostsConfig { get; set; }
        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }
        [Inject]
        public ILevelList levelList { get; set; }

        /// <summary>
        /// Raised when an extra-moves purchase succeeds; OnBuyMovesOK answers it by starting the
        /// view's retry sequence.
        /// </summary>
        [Inject]
        public BuyExtraMovesOKSignal buyMovesOK { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public CommonTutorialSignal commonTutorialSignal { get; set; }

        [Inject]
        public IActivityConfig activityConfig { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public ISerialVictoryRewardConfigList serialVictoryRewardConfigList { get; set; }

        [Inject]
        public ISerialVictoryBoxConfigList serialVictoryBoxConfigList { get; set; }
        [Inject]
        public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }
        [Inject]
        public IActivityConfig activity { get; set; }
        [Inject]
        public IBuffDic buffDic { get; set; }
        [Inject]
        public ISuperReviveConfigList superReviveConfigList { get; set; }
        [Inject]
        public IBuffDic buffdic { get; set; }
        /// <summary>
        /// Its superReviveSkillID list receives the single buff rolled in StartSpin.
        /// </summary>
        [Inject]
        public IPassiveSkillDataPerRound passiveSkillData { get; set; }

        [Inject]
        public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }
        [Inject]
        public TrackCurrencyTransactionSignal trackCurrencyTransaction { get; set; }

        /// <summary>
        /// Every subscription here has a matching removal in TearDown. Adding one without the other
        /// would keep a handler, such as OnBuyMovesOK on the injected signal, attached after
        /// TearDown.
        /// </summary>
        protected override void WireUp()
        {
            view.onBuyMoves += BuyMoves;
            view.onBuyMovesSuper += BuyMovesSuper;
            view.onBuyMovesSuperCheckMoney += BuySuperCheckMoney;
            view.onStartSpin += StartSpin;
            view.onContinue += Continue;
            view.onResumeGame += OnResumeGame;
            buyMovesOK.AddListener(OnBuyMovesOK);            
            base.WireUp();
        }

        protected override void TearDown()
        {
            view.onBuyMoves -= BuyMoves;
            view.onBuyMovesSuper -= BuyMovesSuper;
            view.onBuyMovesSuperCheckMoney -= BuySuperCheckMoney;
            view.onStartSpin -= StartSpin;
            view.onContinue -= Continue;
            view.onResumeGame -= OnResumeGame;
            buyMovesOK.RemoveListener(OnBuyMovesOK);
            base.TearDown();
        }

        /// <summary>
        /// The base handling runs first, then the view decides. The view ignores Escape once a
        /// super purchase has started.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        /// <summary>
        /// The view's continue animation is destroyed first, so the next RefreshView builds a fresh
        /// one. The Hide animation then plays, and the object is deactivated 0.5 s later.
        /// </summary>
        protected override void OnHide()
        {
            view.Remove();
            _managedView.TriggerAnimation("Hide");
            worldMapDragSignal.Dispatch();
            Loom.QueueOnMainThread(() =>
            {
                // Disable game object after animation complete
                (_managedView.currentView as WireableView).gameObject.SetActive(false);
            }, 0.5f);
        }

        public override void RefreshView()
        {
            // Fades whichever game music stream is playing. Event maps with eventReplaceMusic use
            // their own stream; everything else uses the regular game stream.
            if (ModelInstance.Instance.levelListService.isInEventMap)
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
            audioService.Play(AudioId.LevelLost);
            // Index into the package tables. It counts super revives when the roulette is offered
            // and plain extra moves otherwise. When user.reviveTimes is greater than that count,
            // the count itself is used; otherwise it is one less, floored at 0 below. For example,
            // reviveTimes 3 with 1 bought gives 1, and reviveTimes 1 with 1 bought gives 0.
            int reviveCount = 0;
            if (CheckShowSuperRevive())
            {
                // 至少能复活一次
                reviveCount = user.reviveTimes > roundStats.superReviveCount ? roundStats.superReviveCount : roundStats.superReviveCount - 1;
            }
            else
            {
                reviveCount = user.reviveTimes > roundStats.extraMovesBought ? roundStats.extraMovesBought : roundStats.extraMovesBought - 1;
            }
            reviveCount = Math.Max(0, reviveCount);
            var extraPackage = boostsConfig.GetPackage(reviveCount);
            var extraDiscountPackage = boostsConfig.GetDiscountPackage(reviveCount);
            // Switches to the super price tables using only the activity flag and the per-round
            // limit. This test leaves out the reviveTimes, treasure-level and level-range checks
            // of CheckShowSuperRevive.
            if (activity.superRevive && roundStats.superReviveCount < settings.superReviveLimit)
            {
                extraPackage = boostsConfig.GetPackageSuper(reviveCount);
                extraDiscountPackage = boostsConfig.GetDiscountPackageSuper(reviveCount);
            }
            // extraPackage stays the full-price reference and the base of the discount percentage.
            // package supplies the charged price and the number of moves.
            var package = activityConfig.discountRevive ? extraDiscountPackage : extraPackage;

            ManagedViewEventSignal managedViewEvent_ = managedViewEvent;//避免传``this``到刷新里的复杂性
            // After a currency purchase started from this screen, "!ExtraMoves" is dispatched
            // whatever the result is. BuySuperCheckMoney replaces this handler with an empty one.
            buyCurrencyEnvironment.completeHandler = delegate (bool result)
            {
                managedViewEvent_.Dispatch("!ExtraMoves");
            };
            if (LevelType.IsEventLevel(levelList.currentLevelIndex))
            {
                // Event levels are numbered from their own area start, so an index equal to
                // EVENT_AREAR_START_LEVEL shows as 1.
                view.titleText = localizationService.GetText("summer_event_stage_title", levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL);
            }
            else
            {
                view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1);
            }
            // Mini levels override the title set above. Their number is the count of scores
            // already stored for the current mini character plus one, so a character with two
            // scored levels shows 3.
            if (LevelType.GetLevelType(levelList.currentLevelIndex) == LevelType.TypeID.Mini)
            {
                int miniid = user.miniLevelData.currentMiniID;
                IMiniChar mini = miniCharDic.getMiniCharByID(miniid);
                int miniLevelNum = user.miniLevelData.GetLevelScoresByID(mini.id).Count+1;
                view.titleText = localizationService.GetText("minivictory_title", new[] { miniLevelNum.ToString() });
            }
            // When user.reviveTimes is 0, the price passed is 0, which the view shows as Free, and
            // the discount badge stays off. The percentage uses integer division on the full and
            // discounted prices: 100 and 70 give "30%OFF", and 30 and 20 give "33%OFF".
            view.SetPriceAndMoves(
                user.reviveTimes > 0 ? package.price : 0,
                extraPackage.price,
                package.moves,
                user.reviveTimes > 0 ? activityConfig.discountRevive : false,
                localizationService.GetText("addcoin_sale_extra_tip_diamond", extraPackage.price),
                string.Format("{0}%OFF", (extraPackage.price - extraDiscountPackage.price) * 100 / extraPackage.price),
                user.reviveTicket
                );

            // The extra-moves tutorial is raised only when reviveTimes is 0, the same case in
            // which the revive is priced at 0.
            if (user.reviveTimes == 0)
            {
                commonTutorialSignal.Dispatch("extra_moves");
            }
            view.Init(scoreAndObjectivesArgs.progress);
            //连胜信息
            if (activity.serialVectory)
            {
                // Reward icons come from the config for the current streak count, one buff icon
                // per buffId in config order. The view has slots for at most three.
                SerialVictoryRewardItemConfig itemConfig = serialVictoryRewardConfigList.GetItemConfig(ModelInstance.Instance.uIState.serialVicCount);
                List<string> spriteNames = new List<string>();
                foreach (int id in itemConfig.buffId)
                {
                    IBuff buff = buffDic.getBuffById(id);
                    spriteNames.Add(buff.icon);
                }
                // Streak widgets count as in range only when the level qualifies (see
                // GetSerialVectoryStatus) and the streak is above 0.
                bool isInRange = GetSerialVectoryStatus(levelList.level.levelNum) && ModelInstance.Instance.uIState.serialVicCount > 0;
                // The box shown belongs to the next streak step (serialVicCount + 1). It is shown
                // when IsGoldBox holds with 2 or with 1 as its second argument, and it is marked
                // gold only for 2.
                view.InitSerialVicBoutton(activity.serialVectory & isInRange,
                                          (serialVictoryBoxConfigList.IsGoldBox(serialVictoryRewardConfigList.GetBoxId(ModelInstance.Instance.uIState.serialVicCount + 1), 2) & isInRange) || (serialVictoryBoxConfigList.IsGoldBox(serialVictoryRewardConfigList.GetBoxId(ModelInstance.Instance.uIState.serialVicCount + 1), 1) & isInRange),
                                          serialVictoryBoxConfigList.IsGoldBox(serialVictoryRewardConfigList.GetBoxId(ModelInstance.Instance.uIState.serialVicCount + 1), 2) & isInRange,
                                          ModelInstance.Instance.uIState.serialVicCount,
                                          spriteNames,
                                          isInRange);
            }
            else
            {
                view.HideSerialVic();
            }

            // 超级复活
            view.ShowSuperRevive(CheckShowSuperRevive());

            // Instantiates a new continue animation and re-enables the spin button after all
            // labels are set.
            view.Refresh();
        }

        /// <summary>
        /// The roulette is offered only when all of these hold: the activity is on, fewer super
        /// revives were used this round than settings.superReviveLimit, reviveTimes is above 0, the
        /// level is not a treasure level, and its one-based number falls inside a configured range.
        /// </summary>
        private bool CheckShowSuperRevive()
        {
            return activity.superRevive && roundStats.superReviveCount < settings.superReviveLimit && user.reviveTimes > 0 && !LevelType.IsTreasureLevel(levelList.currentLevelIndex) && CheckIsInSuperLevelRange(levelList.currentLevelIndex + 1);
        }

        /// <summary>
        /// Ranges are inclusive on both ends. With a pair 10 to 20, levels 10 and 20 match and 21
        /// does not. With no pairs, the result is false.
        /// </summary>
        private bool CheckIsInSuperLevelRange(int levelNum)
        {
            bool isInRange = false;
            //超级复活
            foreach (var pair in activity.SuperReviveLevelPairs)
            {
                if (levelNum >= pair.Key && levelNum <= pair.Value)
                {
                    isInRange = true;
                    break;
                }
            }
            return isInRange;
        }

        /// <summary>
        /// True only when the streak activity is on, the level is inside the range for
        /// serialVectoryControlId, and GetStars for levelNum - 1 returns 0.
        /// </summary>
        private bool GetSerialVectoryStatus(int levelNum)
        {
            bool isInRange = false;
            if (activity.serialVectory)
            {
                bool inLevelRange = serialVictoryPiciConfigList.IsInLevelRange(activity.serialVectoryControlId, levelNum);
                bool needShow = user.GetStars(levelNum - 1) == 0;
                isInRange = inLevelRange && needShow;
            }
            return isInRange;
        }
        
        /// <summary>
        /// The payment reason is set before dispatching, so anything the purchase signal tracks
        /// sees out_of_moves. isTicket is passed through unchanged.
        /// </summary>
        private void BuyMoves(bool isTicket)
        {
            TrackPayment.currentReason = "out_of_moves";
            audioService.Play(AudioId.NeutralButton);
            buyExtraMoves.Dispatch(isTicket);
        }
        
        /// <summary>
        /// Charges for the super revive before the roulette spins. The package index follows the
        /// same rule as RefreshView, using superReviveCount, and discountRevive picks the table.
        /// When reviveTimes is 0, nothing is charged and the spin panel still opens. When the
        /// balance is short, "!OutOfCurrency" is dispatched instead.
        /// </summary>
        private void BuySuperCheckMoney()
        {
            int length = user.reviveTimes > roundStats.superReviveCount ? roundStats.superReviveCount : roundStats.superReviveCount - 1;
            length = Math.Max(0, length);
            PostGamePackage package = null;
            if (activityConfig.discountRevive)
            {
                package = boostsConfig.GetDiscountPackageSuper(length);
            }
            else
            {
                package = boostsConfig.GetPackageSuper(length);
            }

            //之中做检查
            if (user.currency >= package.price || user.reviveTimes == 0)
            {
                if (user.reviveTimes > 0)
                {
                    // HandleCurrency receives the negative price, and its result is synced through
                    // pitaya. The mission signal and transaction tracking follow with the same
                    // price.
                    pitaya.syncEcnomicLaw(user.HandleCurrency(-package.price, false, "ExtraMovesSuper"), "ExtraMovesSuper");
                    payCheckMissionDone.Dispatch(new MissionVO(3, 0, package.price, false));
                    TrackBuyMoves(package);
                }
                view.ShowSpinPanel(true);
                return;
            }
            else
            {
                // Replaces the RefreshView handler with an empty one, so a currency purchase
                // started from here does not dispatch "!ExtraMoves".
                buyCurrencyEnvironment.completeHandler = delegate (bool result)
                {
                };

                managedViewEvent.Dispatch("!OutOfCurrency");
            }
        }

        /// <summary>
        /// Counts the purchase in roundStats.itemsBought, creating the key at 0 on first use. It
        /// then reports the moves gained and the price spent, with amountBeforeBuying fixed at 0.
        /// </summary>
        private void TrackBuyMoves(PostGamePackage package)
        {
            if (!roundStats.itemsBought.ContainsKey("extra_moves"))
            {
                roundStats.itemsBought["extra_moves"] = 0;
            }
            roundStats.itemsBought["extra_moves"] += 1;

            TrackCurrencyTransaction.TransactionData transaction = new TrackCurrencyTransaction.TransactionData()
            {
                type = "post_boost",
                item = "extra_moves",
                amountBought = package.moves,
                amountSpent = package.price,
                amountBeforeBuying = 0
            };
            trackCurrencyTransaction.Dispatch(transaction);
        }
        /// <summary>
        /// Reached from the view after the roulette animation ends. The price was already taken in
        /// BuySuperCheckMoney.
        /// </summary>
        private void BuyMovesSuper()
        {
            TrackPayment.currentReason = "out_of_moves";
            audioService.Play(AudioId.NeutralButton);
            buyExtraMovesSuper.Dispatch();
        }

        /// <summary>
        /// Rolls the roulette result. roulette_stop3 is excluded while the companion is Ready, and
        /// roulette_stop5 while ChangeAllColor has free uses. roulette_stop1 is excluded while
        /// TileClear, InstaBomb or ChangeAllColor has free uses.
        /// </summary>
        private void StartSpin()
        {
            List<string> filterKeys = new List<string>();
            if (passiveSkillData._companion.state == CompanionState.Ready)
            {
                filterKeys.Add("roulette_stop3");
            }
            if (user.boosts[BoostType.ChangeAllColor].freeAmount > 0)
            {
                filterKeys.Add("roulette_stop5");
            }
            if (user.boosts[BoostType.TileClear].freeAmount > 0 || user.boosts[BoostType.InstaBomb].freeAmount > 0 || user.boosts[BoostType.ChangeAllColor].freeAmount > 0)
            {
                filterKeys.Add("roulette_stop1");
            }
            SuperReviveItemConfig superReviveItem = superReviveConfigList.GetRandomItemExcept(filterKeys);
            // The view plays this animation once roulette_start completes. It is set synchronously
            // inside the view's onStartSpin call, well before that completion.
            view.reviveBuffItem = superReviveItem.animation;
            // Clearing first keeps exactly one rolled buff in superReviveSkillID.
            passiveSkillData.superReviveSkillID.Clear();
            passiveSkillData.superReviveSkillID.Add(superReviveItem.GetRandomBuffId());
        }

        private void OnBuyMovesOK()
        {
            // The view's retry sequence later raises onResumeGame; the logging below runs right
            // away.
            view.Restart();

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["type"] = "extra_moves";
            parameters["amount"] = "1";
            pitaya.pushLog(parameters);

            // Wrapping the AppsFlyer call means an exception there is only logged and does not
            // stop the handler.
            try
            {
                Dictionary<string, string> eventValue = new Dictionary<string, string>();
                eventValue.Add("af_quantity", "15");
                AppsFlyerSDK.AppsFlyer.trackRichEvent("af_buy_moves", eventValue);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("AppsFlyer:trackRichEvent Error");
            }
        }

        /// <summary>
        /// Reached from the view's DelayResumeGame, after the retry animation has played.
        /// </summary>
        private void OnResumeGame()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!Resume");
        }

        /// <summary>
        /// Gives up the level. Serial levels ask for confirmation first and give up only inside the
        /// callback, which also marks the serial level data false before quitting. Other types give
        /// up at once and then quit according to their type. Types not listed in the switch only
        /// give up.
        /// </summary>
        private void Continue()
        {
            audioService.Play(AudioId.NeutralButton);
            LevelType.TypeID typeID = LevelType.GetLevelType(levelList.currentLevelIndex);
            if (typeID == LevelType.TypeID.Serial)
            {
                commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
                commonConfirmContext.cancleBtnLabel = localizationService.GetText("code_no");
                commonConfirmContext.descLabel = localizationService.GetText("Christmas2017_challenge_tips");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = delegate ()
                {
                    handleGiveUp.Dispatch();
                    uiState.serialLevel.SetSerialLevelData(levelList.currentLevelIndex, false);
                    this.managedViewEvent.Dispatch(this._screenId + "!Quit");
                };
                commonConfirmContext.state = (int)CommonConfirmMediator.TYPE.BOTH;
                managedViewEvent.Dispatch("!ShowCommonView");
                return;
            }
            else
            {
                handleGiveUp.Dispatch();
            }
            switch (typeID)
            {
                case LevelType.TypeID.Mini:
                    managedViewEvent.Dispatch(this._screenId + "!MiniQuit");
                    break;
                case LevelType.TypeID.Normal:
                case LevelType.TypeID.Activity:
                case LevelType.TypeID.Test:
                case LevelType.TypeID.LongChallenge:
                    managedViewEvent.Dispatch(this._screenId + "!Quit");
                    break;
            }
        }

        /// <summary>
        /// Writes "collected/target" into each entry in place and returns the same list; 12 of 20
        /// gives "12/20".
        /// </summary>
        IList<ObjectiveProgress> FormatObjectives(IList<ObjectiveProgress> progress)
        {
            foreach (var p in progress)
            {
                p.displayText = string.Format("{0}/{1}", p.collected, p.target);
            }
            return progress;
        }

        /// <summary>
        /// Returns a new list holding only incomplete goals, each labelled with the amount still
        /// missing: 12 of 20 gives "8". The original entries are also changed in place.
        /// </summary>
        IList<ObjectiveProgress> FormatObjectivesForAlmost(IList<ObjectiveProgress> progress)
        {
            var objectiveList = new List<ObjectiveProgress>();
            foreach (var p in progress)
            {
                if (!p.isComplete)
                {
                    p.displayText = (p.target - p.collected).ToString();
                    objectiveList.Add(p);
                }
            }
            return objectiveList;
        }

        /// <summary>
        /// The threshold from settings.completionPercentageAlmost is inclusive.
        /// </summary>
        bool IsAlmost(float completionPercentage)
        {
            return completionPercentage >= settings.completionPercentageAlmost;
        }

    }
}
