/*
 * Drives the coin shop screen: it fills the view with either the regular or the discounted coin
 * packages, and on a tap checks the user's currency against the chosen package's price before
 * showing the shared confirm dialog. RefreshView records which list is active, and BuyCoin later
 * indexes that same list, so RefreshView has to run before taps are handled. When currency is
 * short, the dialog leads to the currency screen and registers a handler that retries the same
 * purchase afterwards. Close undoes the HUD changes that RefreshView makes.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using Alsanor.Foundation;
using Alsanor.Utils;
using Facebook.MiniJSON;

namespace TorreDor
{
	public class AddCoinMediator : ManagedMediator<IAddCoinView>
	{
		[Inject]
		public IUser user { get; set; }
		[Inject]
		public ISettings settings { get; set; }
		[Inject]
		public IPricing pricing { get; set; }
		[Inject]
		public IFacebookService facebook { get; set; }
		[Inject]
		public UpdateAppUISignal updateAppUI { get; set; }
        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }
        [Inject]
		public BuyCoinSignal buyCoin { get; set; }
		[Inject]
		public IMFS mfs { get; set; }
		[Inject]
		public ICoin Coin { get; set; }
        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }
		[Inject]
		public IActivityConfig activity { get; set; }
		/// <summary>
		/// Set from the activity config in RefreshView; it picks which package list BuyCoin
		/// indexes, so it must match the list the view was built from.
		/// </summary>
		private bool isDiscountCoin = false;
		protected override void WireUp ()
		{      

			updateAppUI.AddListener( RefreshView );
			view.onClose += Close;
			view.onBuyCoin += BuyCoin;
			base.WireUp ();
		}

		protected override void OnEsc ()
		{
			base.OnEsc ();
			Close ();
		}
		protected override void TearDown ()
		{ 
			updateAppUI.RemoveListener( RefreshView );
			view.onClose -= Close;
			view.onBuyCoin -= BuyCoin;
			base.TearDown ();
		}

		private void BuyCoin( int index )
		{
			// The tapped index is a position in whichever list the view was built from, so the
			// package must be read from that same list.
			if (isDiscountCoin)
			{
				Coin.currentPackage = pricing.discountCoinPackages[index];
			}else
			{
				Coin.currentPackage = pricing.coinPackages[index];
			}
			if (user.currency >= Coin.currentPackage.price )
			{
                commonConfirmContext.btnLabel = localizationService.GetText("common_confirm");
                commonConfirmContext.cancleBtnLabel = localizationService.GetText("ui_level_lock_fp_confirm_button_back");
                commonConfirmContext.num = Coin.currentPackage.price;
                commonConfirmContext.shopIcon = Coin.currentPackage.iconId;
                // Shows the total coins gained, base plus bonus, with thousands separators: 1000 +
                // 200 gives "1,200".
                commonConfirmContext.descLabel = "[7E634DFF]" + (Coin.currentPackage.amountGained+ Coin.currentPackage.subGained).ToString("#,###") +localizationService.GetText("shop_coin_count");
                commonConfirmContext.titleLabel = localizationService.GetText("buy_coin_confirm_title");
                // Runs only if the user confirms; by then the chosen package is already stored on
                // Coin.
                commonConfirmContext.callback = ()=>
                {
                    buyCoin.Dispatch(true);
                };
                commonConfirmContext.state = HudBubble.State.TwoBtn_Shop;
				managedViewEvent.Dispatch("!ShowCommonView");
            }
			else
			{
                commonConfirmContext.descLabel = localizationService.GetText("code_noenough_dia");
                commonConfirmContext.icon = "hud_d_icon";
                commonConfirmContext.num = 0;
                commonConfirmContext.state = HudBubble.State.TwoBtn_Need;
                commonConfirmContext.callback = ()=>{
                    // Stored before the currency screen opens so that, once that flow reports
                    // completion, BuyCoin runs again with the same index and checks the balance
                    // again.
                    buyCurrencyEnvironment.completeHandler = (a)=> {
                        BuyCoin(index);
                    };
                    managedViewEvent.Dispatch("!AddCurrency");
                };
                managedViewEvent.Dispatch("!ShowCommonView");
            }
		}

		public override void RefreshView ()
		{
			 // Raises the HUD panel and hides the add sprite while this screen is open; Close sets
			 // sortingOrder back to 5 and shows the sprite again.
			 ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 100;
			 ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(false);
			 view.addMore = localizationService.GetText("ui_anything_more");
             view.addNoMore = localizationService.GetText("ui_addcoin_no_more");
             isDiscountCoin = activity.discountCoin;
			 view.UpdateCoinPackages( pricing.coinPackages,
				pricing.discountCoinPackages,localizationService , activity.discountCoin);
		}

		private void Close()
		{
			audioService.Play( AudioId.NeutralButton );
			managedViewEvent.Dispatch( _screenId + "!Close" );
			ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(true);
			ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 5;
		}
	}
}
