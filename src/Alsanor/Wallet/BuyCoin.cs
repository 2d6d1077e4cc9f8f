/*
 * Buys the current coin package with premium currency when the user's currency covers its price.
 * On that path it forwards the result of HandleCoin to the pitaya service's syncEcnomicLaw,
 * reports a premium-use mission, saves, refreshes the UI, records tracking and runs a one-shot
 * completion handler. When the currency is short, Execute does nothing. The confirm-dialog helpers
 * set up a retry: the dialog callback stores this command's own signal as the currency-purchase
 * completion handler, so finishing a currency purchase can re-dispatch the coin purchase.
 */
using System.Collections.Generic;
using Pitaya;
using Pitaya.Services;
using TorreDor;
using strange.extensions.command.impl;
using UnityEngine;

namespace Alsanor.Wallet
{
    public class BuyCoin : Command
    {
		[Inject]
		public bool startPurchaseOnOutOfCurrency { get; set; }

        [Inject]
        public IUser user { get; set; }
        
       [Inject]
        public ICoin Coin { get; set; }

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
		public BuyCoinSignal buyCoin { get; set; }			
		
		[Inject]
		public IBuyCoinEnvironment buyCoinEnvironment { get; set; }
		
        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

		[Inject]
		public IPitayaService pitaya { get; set; }
		
		[Inject]
		public PayCheckMissionDoneSignal payCheckMissionDone {get;set;}

			public override void Execute()
		{
				 // The package is read once here, so the price check and the HandleCoin arguments
				 // come from the same package object.
				 var pack = Coin.currentPackage;
				 if (user.currency >= pack.price)
				{
					// Captured before HandleCoin runs, so tracking reports the coin balance as it
					// was before the purchase.
					int beforeBuying = user.coin;							

					pitaya.syncEcnomicLaw( user.HandleCoin(pack.price, pack.amountGained, pack.subGained, "BuyCoin", pack.amountGained), "BuyCoin");
					payCheckMissionDone.Dispatch(new MissionVO(MissionType.USE_PREMIUM, 0, pack.price));
					
					saveUser.Dispatch(false);
					updateAppUI.Dispatch();

					TrackBuyCoin(Coin.currentPackage.amountGained, Coin.currentPackage.price, beforeBuying);

					// The handler is cleared after it runs, so a later purchase does not call it
					// again.
					if (buyCoinEnvironment.completeHandler != null) {

						buyCoinEnvironment.completeHandler ();
						buyCoinEnvironment.completeHandler = null;
					}
				}
		}

        void OnBuyCurrency()
        {
            commonConfirmContext.btnLabel = "購入";
            commonConfirmContext.descLabel = "ダイヤが不足しております。\nダイヤを購入に行きますか？";
            commonConfirmContext.titleLabel = "";
            commonConfirmContext.callback = BuyCurrency;
            commonConfirmContext.state = 0;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        void BuyCurrency()
        {
            BuyCoinSignal gem = buyCoin;
			// Whatever code later invokes the currency environment's handler re-dispatches
			// BuyCoinSignal, which runs this command again.
			buyCurrencyEnvironment.completeHandler = gem.Dispatch;
        }
		
		void TrackBuyCoin(int amountBought, int amountSpent, int amountBeforeBuying)
		{
			Dictionary<string, string> log = new Dictionary<string, string> ();
			// The type value embeds the amount; for example, a 500-coin package logs as coin_500.
			log ["type"] = "coin_" + amountBought;
			log ["amount"] = 1.ToString ();
			pitaya.pushLog (log);
			
			// Creates the per-round counter on first use, so the increment below never hits a
			// missing key.
			if (!roundStats.itemsBought.ContainsKey("coin")) {
				roundStats.itemsBought["coin"] = 0;
			}
			roundStats.itemsBought["coin"] += 1;
			
			TrackCurrencyTransaction.TransactionData data = new TrackCurrencyTransaction.TransactionData () {
				type = "coin",
				item = "coin",
				amountBought = amountBought,
				amountSpent = amountSpent,
				amountBeforeBuying = amountBeforeBuying,
			};

		trackCurrencyTransaction.Dispatch (data);
		}
	}
}
