/*
 * Credits a finished store purchase identified by productId. It resolves the currency package: for
 * first-only packages it updates the user's first-purchase discount state, and during a currency
 * discount it swaps in the discount package. It then grants the currency, reports pay and
 * premium-gain missions, saves, and refreshes the UI and the currency list.
 */
using strange.extensions.command.impl;
using Pitaya;
using Pitaya.Services;
using Alsanor.Wallet;

namespace TorreDor
{
    public class HandlePurchaseFinished : Command
    {
        [Inject]
        public IConfigService configService { get; set; }

        [Inject]
        public string productId { get; set; }

		[Inject]
		public IPricing pricing { get; set; }
		
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

		[Inject]
		public IPitayaService pitaya { get; set; }

		[Inject]
		public UpdateAppUISignal updateAppUI { get; set; }

		[Inject]
		public IActivityConfig activity { get; set; }

		[Inject]
		public RefreshAddCurrencyListSignal refreshAddCurrencyListSignal { get; set; }

		[Inject]
		public PayCheckMissionDoneSignal payCheckMissionDone {get;set;}


		public override void Execute()
        {
			CurrencyPackage package = pricing.GetPackage(productId);

			if(package.onlyFirst)
			{
				user.isFirstCurrencyDiscount = false;
				if(user.firstCurrencyDiscountIndex == 0)
				{
					// The discount time is stamped only on first use, while the index is still 0.
					user.firstCurrencyDiscountTime = pitaya.nowDate.ToString();
				}
				user.firstCurrencyDiscountIndex ++;
			}
			else if(activity.discountCurrency)
			{
				package = pricing.GetDiscountPackage(productId);
			}
	

			// The grant block runs only when Log.Assert returns true for the non-null check; the
			// completion log below runs either way.
			if (Log.Assert(package != null, "Could not find currency package for id = " + productId))
			{
				// A positive amount is passed here, whereas the spending commands pass a negated
				// price.
				pitaya.syncEcnomicLaw( user.HandleCurrency (package.amountGained, true, "BuyRuby"), "BuyRuby");
				
				payCheckMissionDone.Dispatch(new MissionVO(MissionType.PAY, package.amountGained, 1));
				payCheckMissionDone.Dispatch(new MissionVO(MissionType.GET_PREMIUM, 0, package.amountGained));
				saveUser.Dispatch(false);
				updateAppUI.Dispatch();

				refreshAddCurrencyListSignal.Dispatch();
			}

			Log.Info("PURCHASE COMPLETE " + productId);
        }
    }
}
