/*
 * Buys the current energy package with premium currency. When the user can afford it, the price
 * goes to HandleCurrency as a negative amount and the package's energy is added to user.energy,
 * followed by save, UI refresh, tracking and a one-shot completion handler. When currency is
 * short, startPurchaseOnOutOfCurrency picks the path: either a confirm dialog, whose callback
 * registers this command's signal as the currency-purchase completion handler, or the !AddEnergy
 * view event.
 */
using System.Collections.Generic;
using Pitaya;
using Pitaya.Services;
using TorreDor;
using strange.extensions.command.impl;
using UnityEngine;

namespace Alsanor.Wallet
{
    public class BuyEnergy : Command
    {
		[Inject]
		public bool startPurchaseOnOutOfCurrency { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IEnergy energy { get; set; }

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
		public BuyEnergySignal buyEnergy { get; set; }			
		
		[Inject]
		public IBuyEnergyEnvironment buyEnergyEnvironment { get; set; }
		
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
				 if (user.currency >= energy.currentPackage.price)
				{

					// Energy before the purchase, passed to tracking as amountBeforeBuying.
					int beforeBuying = user.energy;							
					
					// The price is negated, so a price of 30 is passed as -30; HandleCurrency's
					// result is forwarded to syncEcnomicLaw under the same tag.
					pitaya.syncEcnomicLaw( user.HandleCurrency(-energy.currentPackage.price, false, "BuyEnergy", energy.currentPackage.amountGained), "BuyEnergy");
					payCheckMissionDone.Dispatch(new MissionVO(MissionType.USE_PREMIUM, 0, energy.currentPackage.price));
					// The energy is added to user.energy here, after the currency call and the
					// mission report.
					user.energy += energy.currentPackage.amountGained;
					
					saveUser.Dispatch(false);
					updateAppUI.Dispatch();

					TrackBuyEnergy(energy.currentPackage.amountGained, energy.currentPackage.price, beforeBuying);

					if (buyEnergyEnvironment.completeHandler != null) 
					{
						buyEnergyEnvironment.completeHandler();
						// Cleared after use, so the handler fires for one purchase only.
						buyEnergyEnvironment.completeHandler = null;
					}
				}
				else 
				{
					if(startPurchaseOnOutOfCurrency)
                    {
                        OnBuyCurrency();
                        // Returns so the !AddEnergy view is not shown as well as the confirm
                        // dialog.
                        return;
                    }
                    managedViewEvent.Dispatch("!AddEnergy");
				}
		}

        void OnBuyCurrency()
        {
            commonConfirmContext.btnLabel = "購入";
            // The labels and callback are filled in before !ShowCommonView is dispatched, so the
            // shared confirm context holds this purchase's text and callback by the time the view
            // event goes out.
            commonConfirmContext.descLabel = "ダイヤが不足しております。\nダイヤを購入に行きますか？";
            commonConfirmContext.titleLabel = "";
            commonConfirmContext.callback = BuyCurrency;
            commonConfirmContext.state = 0;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        void BuyCurrency()
        {
            BuyEnergySignal gem = buyEnergy;
			// When a currency purchase completes and its handler is invoked, BuyEnergySignal is
			// dispatched, which runs this command again.
			buyCurrencyEnvironment.completeHandler = gem.Dispatch;
        }
		
		void TrackBuyEnergy(int amountBought, int amountSpent, int amountBeforeBuying)
		{
			Dictionary<string, string> log = new Dictionary<string, string> ();
			// For example, a 5-energy package logs the type buy_energy_5.
			log ["type"] = "buy_energy_" + amountBought;
			log ["amount"] = 1.ToString ();
			pitaya.pushLog (log);
			
			if (!roundStats.itemsBought.ContainsKey("energy")) {
				roundStats.itemsBought["energy"] = 0;
			}
			roundStats.itemsBought["energy"] += 1;
			
			TrackCurrencyTransaction.TransactionData data = new TrackCurrencyTransaction.TransactionData () {
				type = "energy",
				item = "energy",
				amountBought = amountBought,
				amountSpent = amountSpent,
				amountBeforeBuying = amountBeforeBuying,
			};

		trackCurrencyTransaction.Dispatch (data);
		}
	}
}
