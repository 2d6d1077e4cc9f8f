/*
 * Sells a continue for a running climb. The price is the discounted or the regular continue price,
 * depending on activityConfig.discountRevive. On payment the command clears finished climbers,
 * adds a life when the energy system is off, counts the revive, saves, tracks, signals success and
 * fades game music back in. When currency is short, it acts only if startPurchaseOnOutOfCurrency
 * is set: it registers its own signal as the retry and shows !OutOfCurrency.
 */
using System.Collections.Generic;
using Pitaya;
using Pitaya.Services;
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public class BuyClimberContinue : Command
    {
		[Inject]
		public bool startPurchaseOnOutOfCurrency { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
		public SaveUserSignal saveUser { get; set; }
		
		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public TrackCurrencyTransactionSignal trackCurrencyTransaction { get; set; }

		[Inject]
		public AddLifeSignal addLife { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public ManagedViewEventSignal managedViewEvent { get; set; }

		[Inject]
		public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

		[Inject]
		public BuyClimberContinueSignal buyClimberContinue { get; set; }			
		
		[Inject]
		public BuyClimberContinueOKSignal buyClimberContinueOK { get; set; }
		
		[Inject]
		public ClearFinishedClimbersSignal clearFinishedClimbers { get; set; }			

		[Inject]
		public IBoostsConfig boostsConfig { get; set;}
		
		[Inject]
		public IPitayaService pitaya { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public IActivityConfig activityConfig { get; set; }

		[Inject]
		public IAudioService audioService { get; set; }

		[Inject]
		public PayCheckMissionDoneSignal payCheckMissionDone {get;set;}

		public override void Execute()
		{

			// With discountRevive on and, for example, a discounted price of 60 against a regular
			// 100, both the check and the charge below use 60.
			int price = (activityConfig.discountRevive) ? boostsConfig.climberDiscountContinuePrice : boostsConfig.climberContinuePrice;
			
				 if (user.currency >= price)
				{
					pitaya.syncEcnomicLaw( user.HandleCurrency(-price, false, "Climber", 1L), "Climber");
					payCheckMissionDone.Dispatch(new MissionVO(MissionType.USE_PREMIUM, 0, price));

					clearFinishedClimbers.Dispatch(true);

					// A life is given back only when the energy system is off, which matches
					// OnFrameUpdate running life regeneration only in that case.
					if (!settings.useEnergySystem)
					{
						addLife.Dispatch();
					}
					user.reviveTimes += 1;
					saveUser.Dispatch(true);

					TrackBuyClimberContinue(price);

					// Dispatched after the save and tracking, so listeners see state that has
					// already been charged and saved.
					buyClimberContinueOK.Dispatch();

					// The event-map flag is read through the ModelInstance singleton. Inside an
					// event map, eventReplaceMusic picks the event stream; otherwise the normal
					// game stream plays.
					if (ModelInstance.Instance.levelListService.isInEventMap)
					{
						if (activityConfig.eventReplaceMusic)
						{
							audioService.FadeIn(MusicStreamId.Chrismas_Game);
						}
						else
						{
							audioService.FadeIn(MusicStreamId.Game);
						}
					}
					else
					{
						audioService.FadeIn(MusicStreamId.Game);
					}
				}
				else 
				{
					if(startPurchaseOnOutOfCurrency)
					{
						BuyClimberContinueSignal gem = buyClimberContinue;
						buyCurrencyEnvironment.completeHandler = gem.Dispatch;
						managedViewEvent.Dispatch("!OutOfCurrency");
					}
				}
		}
		
		void TrackBuyClimberContinue(int price)
		{
			Dictionary<string, string> log = new Dictionary<string, string> ();
			log ["type"] = "climber_continue";
			log ["amount"] = 1.ToString ();
			pitaya.pushLog (log);
			
			if (!roundStats.itemsBought.ContainsKey("climber_continue")) {
				roundStats.itemsBought["climber_continue"] = 0;
			}
			roundStats.itemsBought["climber_continue"] += 1;
			
			// Recorded as a post_boost purchase of one continue, with no prior balance.
			TrackCurrencyTransaction.TransactionData data = new TrackCurrencyTransaction.TransactionData () {
				type = "post_boost",
				item = "climber_continue",
				amountBought = 1,
				amountSpent = price,
				amountBeforeBuying = 0,
			};

			trackCurrencyTransaction.Dispatch (data);
		}
	}
}
