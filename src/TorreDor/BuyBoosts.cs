/*
 * Grants boosts to the player, either bought with diamonds or given for free. On a paid purchase
 * it spends currency, reports the spend, and dispatches mission, tracking and analytics signals.
 * Both paths update round stats and the boost count, save the user and call the environment's
 * complete handler. If the player can't afford the purchase, it stores a handler that
 * re-dispatches this signal and opens the out-of-currency view.
 */
using strange.extensions.command.impl;
using System;
using UnityEngine;
using System.Collections.Generic;
using Pitaya.Services;

namespace TorreDor
{
	public class BuyBoosts : Command
	{
		/// <summary>
		/// Signal arguments: buyNum is the requested count, and isPurchase selects a paid purchase
		/// over a free grant.
		/// </summary>
		[Inject]
		public int buyNum{ get; set; }
		[Inject]
		public bool isPurchase{ get; set; }
		[Inject]
		public IUser user{ get; set; }
		[Inject]
		public ManagedViewEventSignal managedViewEvent{ get; set; }
		[Inject]
		public IBuyCurrencyEnvironment buyCurrencyEnvironment{ get; set; }
		[Inject]
		public BuyBoostsSignal buyBoosts{ get; set; }
		[Inject]
		public IBoostPurchase boostPurchase{ get; set; }
		[Inject]
		public DelayedExecutionSignal delayedExecution{ get; set; }
		[Inject]
		public  IBuyBoostsEnvironment buyBoostsEnvironment{ get; set; }
		[Inject]
		public IRoundStats roundStats { get; set; }
		[Inject]
		public TrackCurrencyTransactionSignal trackCurrencyTransaction{ get; set; }
		[Inject]
		public ITrackingService trackingService { get; set; }
		[Inject]
		public SaveUserSignal saveUser { get; set; }
		[Inject]
		public IPitayaService pitaya{ get; set; }
		[Inject]
		public TrackBoostSignalCrossContex trackBoostSignal { get; set; }
        [Inject]
        public TorreDor.ILevelList levelList { get; set; }
        [Inject]
        public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

        public override void Execute ()
        {
			BoostType type = boostPurchase.type;
			ISkill boost = boostPurchase.skill;
			int cost = 0;
			int quantity = 0;
			// A free grant gives exactly buyNum at cost 0. A paid purchase only knows packs of 3
			// and 1: buyNum 3 costs cost_3 for three boosts, and any other value, such as 2, costs
			// cost_1 for one.
			if(!isPurchase)
			{
				quantity = buyNum;
			}
			else
			{
				if(buyNum == 3)
				{
					cost = boost.cost_3;
					quantity = 3;
				}
				else
				{
					cost = boost.cost_1;
					quantity = 1;
				}
			}
			// A free grant skips the balance check. A paid purchase of cost 40 needs currency of
			// at least 40.
			if(user.currency >= cost || !isPurchase)
			{
				BoostData boostData = user.boosts [type];
				int boostsBeforeBuying = boostData.amount;
				if(isPurchase)
                {
					// The currency change and the economy sync share a reason string, built from
					// the zero-based level index and the boost id.
					pitaya.syncEcnomicLaw(user.HandleCurrency(-cost, false, "OnLv" + levelList.currentLevelIndex + ":" +boost.id, quantity), "OnLv" + levelList.currentLevelIndex + ":" + boost.id);
                    payCheckMissionDone.Dispatch(new MissionVO(MissionType.COST, 0, cost, false));
                    this.TrackBuyBoosts(boostsBeforeBuying, type, quantity, cost);
					TrackBoosts.TrackBoostData data = new TrackBoosts.TrackBoostData
					{ 
						action_made = "buy",
						boost_name = type.ToString(),
						price = cost,
						currency_type = "diamonds"
					};
					this.trackBoostSignal.Dispatch (data);
				}
				// TryGetValue leaves count at 0 for a type not yet used this round, so the first
				// grant sets the entry to quantity.
				int count = 0;
				roundStats.stageItems.TryGetValue (type.ToString(), out count);
				roundStats.stageItems [type.ToString()] = count + quantity;
				boostData.amount += quantity;
				// The purchased counter grows only when the tracking service marks the player as a
				// buyer.
				boostData.amountPurchased += trackingService.playerIsBuyer ? quantity : 0;
				roundStats.extraBoostBought += 1;
				saveUser.Dispatch (true);
				if(buyBoostsEnvironment.completeHandler != null)
				{
					buyBoostsEnvironment.completeHandler();
				}

                // This analytics event is sent only for boost id 101, with the cost as
                // af_quantity. Any exception it throws is logged, so it cannot undo the grant
                // saved above.
                try {
                    if (boost != null && boost.id == 101)
                    {
                        Dictionary<string, string> eventValue = new Dictionary<string, string>();
                        eventValue.Add("af_quantity", cost.ToString());
                        AppsFlyerSDK.AppsFlyer.trackRichEvent("af_buy_clip", eventValue);
                    }
                } catch (Exception) {
                    UnityEngine.Debug.LogError("AppsFlyer:trackRichEvent Error");
                }
            }else
			{
				// The handler re-dispatches with the same buyNum and the flag passed to it by the
				// currency purchase flow.
				BuyBoostsSignal buyBoosts_ = buyBoosts;
				buyCurrencyEnvironment.completeHandler = delegate(bool b) {
					buyBoosts_.Dispatch(buyNum, b);
				};
                managedViewEvent.Dispatch ("!OutOfCurrency");
			}
		}

		/// <summary>
		/// Pushes a log entry with the one-based level and the diamonds spent, then dispatches a
		/// currency transaction with the real quantity and the count held before buying.
		/// </summary>
		private void TrackBuyBoosts(int boostsBeforeBuying, BoostType type, int amount, int price)
		{

			Dictionary<string, string> formats = new Dictionary<string, string>();
			formats["type"] = type.ToString().ToLower();
			formats["amount"] = 1.ToString();
			formats["level"] = (levelList.currentLevelIndex + 1).ToString();
			formats["diamond"] = price.ToString();
            formats["count"] = ModelInstance.Instance.uIState.serialVicCount.ToString();
            pitaya.pushLog(formats);

			TrackCurrencyTransaction.TransactionData data = new TrackCurrencyTransaction.TransactionData
			{
				type = "ig_boost",
				item = type.ToString().ToLower(),
				amountBought = amount,
				amountSpent = price,
				amountBeforeBuying = boostsBeforeBuying 
			};
			trackCurrencyTransaction.Dispatch(data);
		}
    }
}
