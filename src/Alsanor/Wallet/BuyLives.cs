/*
 * Refills lives to settings.maxLives for pricing.refillLivesPrice in premium currency. It then
 * syncs, reports a premium-use mission, saves, refreshes the UI and tracks how many lives the
 * refill actually added. When the user can't pay, startPurchaseOnOutOfCurrency decides between two
 * paths: registering a retry and showing !OutOfCurrency, or showing !AddLives.
 */
using Pitaya;
using Pitaya.Services;
using TorreDor;
using strange.extensions.command.impl;
using UnityEngine;

namespace Alsanor.Wallet
{
    public class BuyLives : Command
    {
		[Inject]
		public bool startPurchaseOnOutOfCurrency { get; set; }

        [Inject]
        public IUser user { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public IPricing pricing { get; set; }

        [Inject]
		public UpdateAppUISignal updateAppUI { get; set; }

        [Inject]
		public SaveUserSignal saveUser { get; set; }
		
		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public TrackCurrencyTransactionSignal trackCurrencyTransaction { get; set; }

		[Inject]
		public ManagedViewEventSignal managedViewEvent { get; set; }

		[Inject]
		public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

		[Inject]
		public IBuyLivesEnvironment buyLivesEnvironment { get; set; }

		[Inject]
		public BuyLivesSignal buyLives { get; set; }		
		
		[Inject]
		public IPitayaService pitaya { get; set; }
		
		[Inject]
		public PayCheckMissionDoneSignal payCheckMissionDone {get;set;}

			public override void Execute()
		{
				 if (user.currency >= pricing.refillLivesPrice)
				{
					int beforeBuying = user.lives;
					
					pitaya.syncEcnomicLaw( user.HandleCurrency(-pricing.refillLivesPrice, false, "BuyLives", settings.maxLives), "BuyLives");
					payCheckMissionDone.Dispatch(new MissionVO(MissionType.USE_PREMIUM, 0, pricing.refillLivesPrice));
					
					// Lives are set to the cap rather than incremented, so the refill costs the
					// same however many lives were missing.
					user.lives = settings.maxLives;
					
					saveUser.Dispatch(true);
					updateAppUI.Dispatch();
					
					TrackBuyLive(beforeBuying);
								
					// !LivesAdded is shown only on the flow that starts purchases when currency
					// runs out.
					if(startPurchaseOnOutOfCurrency)
                    {
                        managedViewEvent.Dispatch("!LivesAdded");
                    }
					if (buyLivesEnvironment.completeHandler != null) 
					{
						buyLivesEnvironment.completeHandler ();
					}
				}
				else 
				{
					if(startPurchaseOnOutOfCurrency)
                    {
						BuyLivesSignal gem = buyLives;
						// Registers this command's signal as the currency-purchase completion
						// handler before the out-of-currency view opens, so completing that
						// purchase re-dispatches BuyLives.
						buyCurrencyEnvironment.completeHandler = gem.Dispatch;
                        managedViewEvent.Dispatch("!OutOfCurrency");
                        return;
                    }
                    managedViewEvent.Dispatch("!AddLives");
				}
		}
		
		
		void TrackBuyLive(int livesBeforeBuying)
		{
			// Creates the lives counter on first use, so the increment has a key.
			if (!roundStats.itemsBought.ContainsKey("lives")) {
				roundStats.itemsBought["lives"] = 0;
			}
			roundStats.itemsBought["lives"] += 1;
			
			// amountBought is the gap actually filled: with maxLives 5 and 2 lives before the
			// refill, it records 3.
			TrackCurrencyTransaction.TransactionData data = new TrackCurrencyTransaction.TransactionData () {
				type = "lives",
				item = "lives",
				amountBought = settings.maxLives - livesBeforeBuying,
				amountSpent = pricing.refillLivesPrice,
				amountBeforeBuying = livesBeforeBuying,
			};

		trackCurrencyTransaction.Dispatch (data);
		}
	}
}
