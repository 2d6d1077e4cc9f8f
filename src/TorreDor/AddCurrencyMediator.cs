/*
 * Runs the in-app currency shop: it builds the product list from the pricing tables plus store
 * data from IAPService, sends the tapped product to the store, and turns store outcomes into
 * one-button messages in the shared confirm dialog. WireUp subscribes to the store callbacks
 * before asking the store to load products, and TearDown removes each of them again. A product
 * refresh rebuilds the whole view, a failed load rebuilds just the list, and an empty list shows a
 * retry button that starts another load. An optional first-purchase package takes row 0, which
 * shifts every other row's index by one when a tap is mapped back to a package.
 */
using System;
using UnityEngine;
using strange.extensions.mediation.impl;
using Alsanor.Foundation;
using UnityEngine.Purchasing.Security;
using Pitaya.Services;
using Alsanor.Utils;

namespace TorreDor
{
	public class AddCurrencyMediator : ManagedMediator<IAddCurrencyView>
	{
		[Inject]
		public IUser user { get; set; }
		[Inject]
		public RefreshAddCurrencyListSignal refreshAddCurrencyListSignal { get; set; }
		[Inject]
		public IPricing pricing { get; set; }
		[Inject]
		public ILifeCycleService lifeCycleService { get; set; }
		[Inject]
		public TrackPaymentSignal trackPaymentSignal { get; set; }
		[Inject]
		public IActivityConfig activity { get; set; }
		[Inject]
		public ILocalizationService localizationService { get; set; }
		[Inject]
		public ISettings settings { get; set; }
		[Inject]
		public ICommonConfirm commonConfirmContext { get; set; }
		[Inject]
		public IPitayaService pitayaService { set; get; }
		[Inject]
		public SaveUserSignal saveUser { get; set; }

		/// <summary>
		/// Overwritten from activity.discountCurrency on every RefreshView; it decides whether rows
		/// carry a discount package and whether a tap buys from discountPackages or packages.
		/// </summary>
		private bool isDiscountActivity = true;
		protected override void WireUp()
		{
			view.onClose += OnCloseButtonClicked;
			view.onBuyClick += OnPackageSelected;
			view.onRetry += OnRetry;
			view.onLawA += OnLawA;
			view.onLawB += OnLawB;

			// Handlers are attached before InitProducts so any refresh or failure reported by that
			// load reaches this mediator.
			if (IAPService.Instance != null)
			{
				IAPService.Instance.OnRefreshProductsCallback += OnRefreshProducts;
				IAPService.Instance.OnInitializeProductsFailedCallback += OnInitializeProductsFailedCallback;
				IAPService.Instance.OnPurchaseDisconnectCallback += OnPurchaseDisconnect;
				IAPService.Instance.OnPurchaseInProgressCallback += OnPurchaseInProgress;
				IAPService.Instance.OnPurchaseInvalidCallback += OnPurchaseInvalid;
				IAPService.Instance.OnPurchaseFaildCallback += OnPurchaseFaild;
				IAPService.Instance.OnValidateReceiptOKCallback += OnValidateReceiptOK;
				IAPService.Instance.OnValidateReceiptInvalidCallback += OnValidateReceiptInvalid;
				IAPService.Instance.OnValidateReceiptErrorCallback += OnValidateReceiptError;

				IAPService.Instance.InitProducts();
			}

			refreshAddCurrencyListSignal.AddListener(OnRefreshProductList);
			base.WireUp();
		}
		protected override void OnEsc()
		{
			base.OnEsc();
			OnCloseButtonClicked();
		}
		protected override void TearDown()
		{
			view.onClose -= OnCloseButtonClicked;
			view.onBuyClick -= OnPackageSelected;
			view.onRetry -= OnRetry;
			view.onLawA -= OnLawA;
			view.onLawB -= OnLawB;
			// Detaches every store callback attached in WireUp, so a removed screen no longer
			// reacts to store events.
			if (IAPService.Instance != null)
			{
				IAPService.Instance.OnRefreshProductsCallback -= OnRefreshProducts;
				IAPService.Instance.OnInitializeProductsFailedCallback -= OnInitializeProductsFailedCallback;
				IAPService.Instance.OnPurchaseDisconnectCallback -= OnPurchaseDisconnect;
				IAPService.Instance.OnPurchaseInProgressCallback -= OnPurchaseInProgress;
				IAPService.Instance.OnPurchaseInvalidCallback -= OnPurchaseInvalid;
				IAPService.Instance.OnPurchaseFaildCallback -= OnPurchaseFaild;
				IAPService.Instance.OnValidateReceiptOKCallback -= OnValidateReceiptOK;
				IAPService.Instance.OnValidateReceiptInvalidCallback -= OnValidateReceiptInvalid;
				IAPService.Instance.OnValidateReceiptErrorCallback -= OnValidateReceiptError;
			}

			refreshAddCurrencyListSignal.RemoveListener(OnRefreshProductList);
			base.TearDown();
		}

		void OnValidateReceiptOK(string productID)
		{
		}

		void OnValidateReceiptInvalid(string transactionID)
		{
			// The dialog context is shared with other screens, so it is cleared before only the
			// fields this message needs are filled in.
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("Purchase_FAQ", transactionID);
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = HudBubble.State.OneBtn_simple;
			commonConfirmContext.callback = null;
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		void OnValidateReceiptError(string transactionID)
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("Purchase_FAQ", transactionID);
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = HudBubble.State.OneBtn_simple;
			commonConfirmContext.callback = null;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		void OnPurchaseDisconnect()
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("Purchase_Disconnect");
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = HudBubble.State.OneBtn_simple;
			// Pressing OK starts a new product load, whose outcome comes back through
			// OnRefreshProducts or OnInitializeProductsFailedCallback.
			commonConfirmContext.callback = ()=>{if (IAPService.Instance != null)
					{
						IAPService.Instance.InitProducts();
					}
				} ;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		void OnPurchaseInProgress()
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("Purchase_In_Progress");
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = HudBubble.State.OneBtn_simple;
			commonConfirmContext.callback = null;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		void OnPurchaseInvalid(string transactionID)
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("Purchase_Invalid_Order", transactionID);
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = HudBubble.State.OneBtn_simple;
			commonConfirmContext.callback = null;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		void OnPurchaseFaild()
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("Purchase_Faild");
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = HudBubble.State.OneBtn_simple;
			commonConfirmContext.callback = null;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		void OnRefreshProducts()
		{
            RefreshView();
		}
		void OnInitializeProductsFailedCallback()
		{
            // Rebuilds only the list from whatever product data is held locally; with none, the
            // retry button appears.
            OnRefreshProductList();
        }
		void OnLawA()
		{
			Application.OpenURL(settings.lawA);
		}
		void OnLawB()
		{
			// Only the three listed language codes open a page; any other value opens nothing.
			switch (LocalFontContainer.Instance.language)
			{
				case "jp":
					{
						Application.OpenURL(settings.lawB_jp);
					}
					break;
				case "en":
					{
						Application.OpenURL(settings.lawB_en);
					}
					break;
				case "zh_hant":
					{
						Application.OpenURL(settings.lawB_ch);
					}
					break;
			}
		}
		public override void OnRemove()
		{
			// Reports the shop closing for payment tracking; only the step is filled in.
			trackPaymentSignal.Dispatch( new TrackPayment.TrackPaymentData()
			{
				step = "shop_close",
				st1 = "",
				order_id = "",
				ec = "",
				em = "",
				reason = "",
			});
			base.OnRemove();
		}
			public override void RefreshView()
		{
			 ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 100;
			 ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(false);

			view.localizationService = localizationService;
			isDiscountActivity = activity.discountCurrency;
			view.retryText = localizationService.GetText("button_addcurrency_retry");
			view.captionText = localizationService.GetText("ui_addcurrency_caption");
			view.addMore = localizationService.GetText("ui_anything_more");
			view.addNoMore = localizationService.GetText("ui_addcoin_no_more");

			bool retryButton = false;

			// Old rows are cleared first so a repeated refresh does not add the same packages
			// twice.
			view.CleanUp();
			// Products are listed only when the store service exists and holds local product data;
			// otherwise the list stays empty and the retry button is shown instead.
			if (IAPService.Instance != null && IAPService.Instance.GetAllLocalProductData().Count > 0)
			{
				DisplayProducts();
			}
			else
			{
				retryButton = true;
			}

			view.ShowRetryButton(retryButton);
			// A positive currency_law turns the law section on; zero or below hides it.
			if (settings.currency_law > 0)
			{
				view.isCurrenyLawShow = true;
			}
			else
			{
				view.isCurrenyLawShow = false;
			}
			view.Refresh();

			audioService.Play( AudioId.MenuAppearance );
		}

		void OnRetry()
		{
			// The button stays hidden until the load answers; a failed load comes back through
			// OnInitializeProductsFailedCallback, which shows it again if there is still no data.
			view.ShowRetryButton(false);
            if (IAPService.Instance != null)
			{
				IAPService.Instance.InitProducts();
			}
    }

		/// <summary>
		/// Same list rebuild as RefreshView, without the text, law and sound updates.
		/// </summary>
		void OnRefreshProductList()
		{
			bool retryButton = false;

			view.CleanUp();
			if (IAPService.Instance != null && IAPService.Instance.GetAllLocalProductData().Count > 0)
			{
				DisplayProducts();
			}
			else
			{
				retryButton = true;
			}

			view.ShowRetryButton(retryButton);
			view.Refresh();
		}

		void DisplayProducts()
		{
            int count = 0;

            int firstDiscountPackagesCount = 0;

			// Runs first because it can reset firstCurrencyDiscountIndex, which decides below
			// whether the first-purchase row is shown.
			CheckRefreshFirstDiscountIndex();

            // The first-purchase row exists only while the index still points inside
            // firstPackages; it always takes row 0, which OnPackageSelected relies on.
            if (user.firstCurrencyDiscountIndex < pricing.firstPackages.Count)
			{
				var s = pricing.firstPackages;
				var p = s[user.firstCurrencyDiscountIndex];
				ProductData productData = null;
				if (IAPService.Instance!=null)
				{
					productData = IAPService.Instance.GetLocalProductDataByID(p.productIdentifier);
				}
				// Without store data the price falls back to priceJPYen labelled JPY, and
				// productData is then never read. A store price in JPY also uses priceJPYen; any
				// other currency uses the store's localized price, rounded to two decimals for the
				// amount, so 4.989 becomes 4.99.
				p.realPricePrefix = (productData == null) ? "JPY" : productData.isoCurrencyCode;
				p.realPriceText = (p.realPricePrefix == "JPY") ? p.priceJPYen.ToString() : productData.localizedPrice.ToString();
				p.realPriceAmount = (p.realPricePrefix == "JPY") ? p.priceJPYen : (float)System.Math.Round(productData.localizedPrice, 2);
				var moreText = localizationService.GetText(("ui_anything_more"));
				var isJP = Language.IsJapanese;
				view.AddPackage(count++, isJP, moreText, p, null);
			}

            var products = pricing.packages;
            // Each regular package copies its computed price onto the discount package at the same
            // index, so both show the same real price; the discount one is passed only during the
            // discount activity. With the first-purchase row shown, at most five regular rows
            // follow it.
            for (firstDiscountPackagesCount = 0; firstDiscountPackagesCount < products.Count; firstDiscountPackagesCount++)
            {
                if (firstDiscountPackagesCount >= 5  && user.firstCurrencyDiscountIndex < pricing.firstPackages.Count)
                {
                    //超出5个且当前用户仍有首次充值折扣
                    break;
                }
                var product = products[firstDiscountPackagesCount];
                ProductData productData = null;
                if (IAPService.Instance != null)
                {
                    productData = IAPService.Instance.GetLocalProductDataByID(product.productIdentifier);
                }
                product.realPricePrefix = (productData == null) ? "JPY" : productData.isoCurrencyCode;
                product.realPriceText = (product.realPricePrefix == "JPY") ? product.priceJPYen.ToString() : productData.localizedPrice.ToString();
                product.realPriceAmount = (product.realPricePrefix == "JPY") ? product.priceJPYen : (float)System.Math.Round(productData.localizedPrice, 2);
                var moreText = localizationService.GetText(("ui_anything_more"));
                var isJP = Language.IsJapanese;
				var package = pricing.discountPackages[firstDiscountPackagesCount];
				package.realPricePrefix = product.realPricePrefix;
				package.realPriceText = product.realPriceText;
				package.realPriceAmount =product.realPriceAmount;
				view.AddPackage(count++, isJP, moreText, product , isDiscountActivity ? package :null);
            }
            
            view.LayoutPackages();
        }

		void OnCloseButtonClicked()
		{
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch(_screenId + "!Close");
			// AddEnergy and AddCoin make the same HUD changes, so the HUD is restored only when
			// neither of them is still visible.
			var addEnergyViewState = uiFlow.GetViewState("AddEnergy");
			var addCoinViewState = uiFlow.GetViewState("AddCoin");
			if (addEnergyViewState != UIFlow.ViewState.Visible && addCoinViewState != UIFlow.ViewState.Visible)
			{
				ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(true);
				ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 5;
			}
		}

		void OnPackageSelected(int id)
		{
			audioService.Play(AudioId.NeutralButton);
			CurrencyPackage cp = null;

			// Maps the row index back to a package. With a first-purchase row, row 0 is that
			// package and every other row shifts down by one: with two firstPackages and index 1,
			// row 0 buys firstPackages[1] and row 3 buys entry 2 of the regular or discount list.
			if (user.firstCurrencyDiscountIndex < pricing.firstPackages.Count)
			{
				if (id == 0)
				{
					cp = pricing.firstPackages[user.firstCurrencyDiscountIndex];
				}
				else
				{
					id--;
				}
			}

			if (cp == null)
			{
				if (isDiscountActivity)
				{
					cp = pricing.discountPackages[id];
				}
				else
				{
					cp = pricing.packages[id];
				}
			}

			// Tracks the tap with the chosen product's identifier before the purchase starts.
			trackPaymentSignal.Dispatch(new TrackPayment.TrackPaymentData()
			{
				step = "click_buy_button",
				st1 = cp.productIdentifier,
				order_id = "",
				ec = "",
				em = "",
				reason = "",
			});

			if (IAPService.Instance != null)
			{
				IAPService.Instance.PurchaseProduct(cp.productIdentifier);
			}
		}

        /// <summary>
        /// 检查是否刷新首次充值折扣索引
        /// 1.当保存的首次折扣时间小于当前的活动开始时间时刷新到开始位置
        /// </summary>
        void CheckRefreshFirstDiscountIndex()
        {
			// Acts only while the first-purchase discount activity is on. A stored time earlier
			// than the activity start moves the index back to 0 so the offer starts over from the
			// first package, stamps the time from pitayaService and saves the user.
			if (activity.FirstCurrencyDiscount)
			{
				if (DateTime.TryParse(user.firstCurrencyDiscountTime, out DateTime lastUserRefreshTime))
				{
					if (lastUserRefreshTime.CompareTo(activity.FirstCurrencyDiscountStartTime) < 0)
					{
						user.firstCurrencyDiscountIndex = 0;
						user.firstCurrencyDiscountTime = pitayaService.nowDate.ToString();
						saveUser.Dispatch(false);
					}
				}
				else
				{
					// A stored time that cannot be parsed is handled like a new user: the index
					// goes to 0 and a fresh timestamp is stored.
					user.firstCurrencyDiscountIndex = 0;
					user.firstCurrencyDiscountTime = pitayaService.nowDate.ToString();
				}
			}
        }
	}
}
