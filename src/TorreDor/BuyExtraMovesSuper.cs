/*
 * Grants a super revive package without checking or deducting currency or tickets. The package
 * comes from the super tables, picked by how many super revives this round has had. Execute logs
 * the grant, plays a fly-item UI animation and then applies moves, boosts, an optional life, the
 * save and the music the same way the regular extra-moves command does.
 * roundStats.superReviveCount is the round counter here and goes up after each grant, so the next
 * call picks the next package.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using UnityEngine;
using TorreDor;
using Debug = UnityEngine.Debug;

namespace TorreDor
{
    public class BuyExtraMovesSuper : Command
    {
        
        [Inject] public IBoostsConfig boostsConfig { get; set; }
        [Inject] public IUser user { get; set; }
        [Inject] public AddMovesSignal addMoves { get; set; }
        [Inject] public ClearFinishedClimbersSignal clearFinishedClimbers { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }
        [Inject] public IRoundStats roundStats { get; set; }
        [Inject] public TrackCurrencyTransactionSignal trackCurrencyTransaction { get; set; }
        [Inject] public AddLifeSignal addLife { get; set; }
        [Inject] public ManagedViewEventSignal managedViewEvent { get; set; }
        [Inject] public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }
        [Inject] public BuyExtraMovesSignal buyExtraMoves { get; set; }
        [Inject] public UpdateBoostsUISignal updateBoostsUI { get; set; }
        [Inject] public ISettings settings { get; set; }
        [Inject] public Pitaya.Services.IPitayaService pitaya { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }
        
        [Inject]
        public BuyExtraMovesOKSignal buyExtraMovesOK { get; set; }
        
        [Inject] public IActivityConfig activityConfig { get; set; }
        [Inject] public ILevelList levellist { get; set; }
        
        [Inject]
        public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }
        
        [Inject] public Pitaya.Services.IPitayaService pitayaService { get; set; }
        [Inject] public PlayUIAnimationSignal playUIAnimationSignal { get; set; }
        public override void Execute()
        {
            // Same index rule as the regular command, but against superReviveCount: reviveTimes 3
            // and superReviveCount 1 give 1, while reviveTimes 1 and superReviveCount 1 give 0.
            int buyTimes = (user.reviveTimes > roundStats.superReviveCount)
                                       ? roundStats.superReviveCount
                                       : roundStats.superReviveCount - 1;
            // Clamped to 0 so the first super revive of a fresh round picks the first package.
            buyTimes = Math.Max(0, buyTimes);
            PostGamePackage package = null;
            if (activityConfig.discountRevive)
            {
                package = boostsConfig.GetDiscountPackageSuper(buyTimes);
            }
            else
            {
                package = boostsConfig.GetPackageSuper(buyTimes);    
            }
            
            // Logged before any state changes; "diamond" carries package.price, though nothing is
            // charged here.
            Dictionary<string, string> dict_1 = new Dictionary<string, string>();
            dict_1["type"] = "buy_extra_move_super";
            dict_1["buy_times"] = "1";
            dict_1["level"] = (this.levellist.currentLevelIndex + 1).ToString();
            dict_1["diamond"] = package.price.ToString();
            dict_1["count"] = ModelInstance.Instance.uIState.serialVicCount.ToString();
            this.pitayaService.pushLog(dict_1);
            
            // reviveTimes also counts super revives, so it shifts the package index that
            // BuyExtraMoves later computes.
            user.reviveTimes += 1;
            // The animation is dispatched before the moves are added.
            playUIAnimationSignal.Dispatch(UIAnimationID.STAGE_FLY_ITEM_EXCEPT_OBJECTIVE);
            addMoves.Dispatch(package.moves);
            clearFinishedClimbers.Dispatch(false);
            foreach (BoostType boostType in package.boosts)
            {
                user.boosts[boostType].amount++;
                updateBoostsUI.Dispatch(boostType);
            }

            // A life is added only when the energy system is off.
            if (settings.useEnergySystem == false)
            {
                addLife.Dispatch();
            }

            saveUser.Dispatch(true);
            // Raised after the save dispatch, so the next call in this round picks the next super
            // package.
            roundStats.superReviveCount += 1;
            buyExtraMovesOK.Dispatch();
            if (ModelInstance.Instance.levelListService.isInEventMap)
            {
                if (activityConfig.eventReplaceMusic)
                {
                    audioService.FadeIn(MusicStreamId.Chrismas_Game, 0.0f);
                }
                else
                {
                    audioService.FadeIn(MusicStreamId.Game, 0.0f);
                }
            }
            else
            {
                audioService.FadeIn(MusicStreamId.Game, 0.0f);
            }
        }

        /// <summary>
        /// Adds one to the round's "extra_moves" counter, creating the key at 0 first, and
        /// dispatches a "post_boost" transaction for the package's moves and price.
        /// </summary>
        private void TrackBuyMoves(PostGamePackage package)
        {
            if (!roundStats.itemsBought.ContainsKey("extra_moves"))
            {
                roundStats.itemsBought["extra_moves"] = 0;
            }

            roundStats.itemsBought["extra_moves"] += 1;
            TrackCurrencyTransaction.TransactionData transactionData =
                new TrackCurrencyTransaction.TransactionData
                {
                    type = "post_boost",
                    item = "extra_moves",
                    amountBought = package.moves,
                    amountSpent = package.price,
                    amountBeforeBuying = 0,
                };
            trackCurrencyTransaction.Dispatch(transactionData);
        }
    }
}
