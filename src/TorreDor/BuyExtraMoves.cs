/*
 * Grants extra moves after a failed round, paid with one revive ticket or with premium currency,
 * and opens the out-of-currency screen when neither can pay. Execute first picks a package by how
 * many extra moves were already bought this round. On success it adds the package's moves and
 * boosts, adds a life when energy is off, saves the user, counts the purchase and fades the game
 * music back in. user.reviveTimes and roundStats.extraMovesBought decide which package is picked,
 * and both go up by one on every grant. TrackBuyMoves records a currency purchase in the round
 * stats and the transaction tracker.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using TorreDor;
using Debug = UnityEngine.Debug;

namespace TorreDor
{
    public class BuyExtraMoves : Command
    {
        /// <summary>
        /// Injected with each dispatch; true sends Execute down the ticket branch, false down the
        /// currency branch.
        /// </summary>
        [Inject] public bool isTicket { get; set; }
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
        public override void Execute()
        {
            // Package index: when the user has revived more times than extra moves were bought
            // this round, the purchase count is used as it is, otherwise it steps back by one. For
            // example, reviveTimes 2 and extraMovesBought 1 give 1, while reviveTimes 1 and
            // extraMovesBought 1 give 0.
            int buyTimes = (user.reviveTimes > roundStats.extraMovesBought)
                                       ? roundStats.extraMovesBought
                                       : roundStats.extraMovesBought - 1;
            // Clamped so that a fresh round (reviveTimes 0, extraMovesBought 0, which gives -1)
            // still picks the first package.
            buyTimes = Math.Max(0, buyTimes);
            PostGamePackage package = null;
            // With discountRevive on, the same index is looked up in the discount packages
            // instead.
            if (activityConfig.discountRevive)
            {
                package = boostsConfig.GetDiscountPackage(buyTimes);
            }
            else
            {
                package = boostsConfig.GetPackage(buyTimes);
            }

            // The ticket branch returns in every case; with no ticket left it grants nothing and
            // shows no out-of-currency screen.
            if (isTicket)
            {
                if (user.reviveTicket > 0)
                {
                    // The ticket pays for the whole package, so package.price is never charged on
                    // this path.
                    user.reviveTicket -= 1;
                    Dictionary<string, string> dict_1 = new Dictionary<string, string>();
                    dict_1["type"] = "buy_extra_move_ticket";
                    dict_1["buy_type"] = "revive_ticket";
                    dict_1["buy_times"] = "1";
                    pitayaService.pushLog(dict_1);
                    user.reviveTimes += 1;
                    addMoves.Dispatch(package.moves);
                    clearFinishedClimbers.Dispatch(false);
                    foreach (BoostType boostType in package.boosts)
                    {
                        // Each entry in package.boosts adds one to that boost's stock, so a type
                        // listed twice adds two; user.boosts must hold every listed type.
                        user.boosts[boostType].amount++;
                        updateBoostsUI.Dispatch(boostType);
                    }

                    // A life is granted only when the energy system is off.
                    if (settings.useEnergySystem == false)
                    {
                        addLife.Dispatch();
                    }

                    saveUser.Dispatch(true);
                    // Raising the count here makes the next purchase in the same round look up the
                    // next package.
                    roundStats.extraMovesBought += 1;
                    buyExtraMovesOK.Dispatch();
                    // Music resumes with the event track only on the event map with
                    // eventReplaceMusic set; every other case gets the Game track.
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
                return;
            }

            // Runs when the user can afford the price, or when reviveTimes is 0; in the second
            // case the grant below is given without charging.
            if (user.currency >= package.price || user.reviveTimes == 0)
            {
                // Charging, mission progress, tracking and the log happen only when reviveTimes >
                // 0.
                if (user.reviveTimes > 0){
                    // HandleCurrency gets the negated price, and its result is passed to
                    // syncEcnomicLaw tagged "ExtraMoves".
                    pitaya.syncEcnomicLaw(user.HandleCurrency(-package.price, false, "ExtraMoves", 1L), "ExtraMoves", null);
                    payCheckMissionDone.Dispatch(new MissionVO(3, 0, package.price, false));
                    TrackBuyMoves(package);
                    Dictionary<string, string> dict_1 = new Dictionary<string, string>();
                    dict_1["type"] = "serialVic_extra_moves";
                    dict_1["amount"] = 1.ToString();
                    // The level is logged 1-based from currentLevelIndex.
                    dict_1["level"] = (this.levellist.currentLevelIndex + 1).ToString();
                    dict_1["diamond"] = package.price.ToString();
                    dict_1["count"] = ModelInstance.Instance.uIState.serialVicCount.ToString();
                    this.pitaya.pushLog(dict_1);
                }

                user.reviveTimes += 1;
                addMoves.Dispatch(package.moves);
                clearFinishedClimbers.Dispatch(false);
                foreach (BoostType boostType in package.boosts)
                {
                    user.boosts[boostType].amount++;
                    updateBoostsUI.Dispatch(boostType);
                }

                if (settings.useEnergySystem == false)
                {
                    addLife.Dispatch();
                }

                saveUser.Dispatch(true);
                roundStats.extraMovesBought += 1;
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
            else
            {
                // Not enough currency: nothing is granted and no counter changes; only the
                // out-of-currency view is requested through managedViewEvent.
                buyCurrencyEnvironment.completeHandler = (bool result) => 
                {
                    
                };
                managedViewEvent.Dispatch("!OutOfCurrency");
            }

        }

        /// <summary>
        /// Adds one to the round's "extra_moves" counter, creating it at 0 first, then dispatches a
        /// "post_boost" transaction with the moves bought and the price spent; amountBeforeBuying
        /// is always 0.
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
