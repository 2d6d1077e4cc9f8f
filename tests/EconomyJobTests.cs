/*
 * Drives a freshly saved app through its own view handlers and checks what the diamond, coin and
 * energy shops change. Every step that taps a handler is followed by Boot.Run so the app can act
 * before the test reads state. Results are checked on the user's currency, coin and energy, and on
 * the screen stack, a '|'-joined list of screen names compared by its start, end or whole text.
 * Where persistence matters, the same save string is passed to AppStart.StartApp again and the
 * reloaded IUser must agree.
 */
using System;
using System.IO;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The economy jobs from an app started as Unity starts it (on the home screen, or on the map with its top bar): buy
    // diamonds with real money, the limited diamond-package shop, buy coins with diamonds, buy energy with diamonds.
    public class EconomyJobTests
    {
        /// <summary>
        /// Needs an app started on the map, because it taps the top bar's add-currency handler. It
        /// returns the diamond shop only after asserting that AddCurrency is the top screen, so
        /// callers can buy rows from it straight away.
        /// </summary>
        private static AddCurrencyView OpenDiamondShop(IInjectionBinder app)
        {
            UnityEngine.Object.FindObjectOfType<AppHUDView>().OnAddCurrency();
            // The tap's screen change only shows up after the app has run, so the stack is read
            // after 30 frames.
            Boot.Run(30);
            Assert.EndsWith("|AddCurrency", app.GetInstance<IUIFlow>().screenStack);
            return UnityEngine.Object.FindObjectOfType<AddCurrencyView>();
        }

        [Fact]
        public void BuyingDiamondsWithMoneyEndsInTheFailedPurchasePathAndCreditsNothing()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // Read after start-up and before the shop opens, so only the purchase can explain any
            // difference in the balance.
            var before = user.currency;
            var view = OpenDiamondShop(app);

            // The first row is the first-purchase discount package; the billing stand-in never pays.
            view.OnBuy(0);
            Boot.Run(30);

            Assert.EndsWith("|AddCurrency|Common", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(app.GetInstance<ILocalizationService>().GetText("Purchase_Faild"), app.GetInstance<ICommonConfirm>().descLabel);
            Assert.Equal(before, user.currency);
            // A purchase that fails must not use up the first-purchase discount, so its index
            // stays at 0.
            Assert.Equal(0, user.firstCurrencyDiscountIndex);
        }

        [Fact]
        public void APaidPurchaseWhoseReceiptTheBackendRefusesCreditsNothingAndShowsTheHelpNotice()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            var before = user.currency;
            var view = OpenDiamondShop(app);

            // This is a static flag, so it outlives the test. The finally block clears it even
            // when the buy throws, so later tests don't get paying purchases.
            UnityEngine.Purchasing.UnityPurchasing.testPurchasesPay = true;
            try
            {
                view.OnBuy(1);
                Boot.Run(30);
            }
            finally
            {
                UnityEngine.Purchasing.UnityPurchasing.testPurchasesPay = false;
            }

            // The backend stand-in answers 405 (invalid receipt): the transaction is closed, nothing is credited.
            Assert.EndsWith("|AddCurrency|Common", app.GetInstance<IUIFlow>().screenStack);
            // Here the notice text is "Purchase_FAQ", not the "Purchase_Faild" text of the unpaid
            // case, which tells the two failure paths apart.
            Assert.Equal(app.GetInstance<ILocalizationService>().GetText("Purchase_FAQ"), app.GetInstance<ICommonConfirm>().descLabel);
            Assert.Equal(before, user.currency);
        }

        [Fact]
        public void ABagBoughtInTheDiamondPackageShopGivesItsRewardsForItsDiscountPriceAndSaves()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            // Sets the balance to exactly 100 whatever a new save starts with. For example, a
            // balance of 20 gets +80. The 30-diamond bag then leaves 70.
            user.HandleCurrency(100 - user.currency, false, "test");
            var energy = user.energy;
            // The shipped bag: reward 1 (one energy) for 30 diamonds instead of 50, bought once.
            MissionVO mission = null;
            // Captures the mission event the purchase raises. Its done_times must equal the 30
            // diamonds spent.
            app.GetInstance<PayCheckMissionDoneSignal>().AddListener(vo => mission = vo);
            app.GetInstance<ManagedViewEventSignal>().Dispatch("!ShowDiamondPackagesShop");
            Boot.Run(30);
            var item = UnityEngine.Object.FindObjectOfType<DiamondPackagesShopView>().itemList[0];

            item.OnClickBuy();
            Boot.Run(30);
            // The buy only opens a confirm dialog, and nothing is charged until the dialog is
            // confirmed.
            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            Boot.Run(30);

            Assert.Equal(70, user.currency);
            Assert.Equal(energy + 1, user.energy);
            Assert.Equal(MissionType.COST_DIAMOND, mission.mission_type);
            Assert.Equal(30, mission.done_times);
            Assert.Equal("0", item.remainLimitBuyCount.text);
            // A second app on the same save checks that both the balance and the bag's buy count
            // were written out.
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(70, again.currency);
            Assert.Equal(1, again.diamondPackagesBuyIDs[7]);
        }

        [Fact]
        public void BuyingCoinsWithDiamondsSpendsDiamondsAndSavesTheCoins()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            // Tops the balance up to 1000, so package 0 is affordable and the confirm path is
            // taken rather than the top-up notice.
            user.HandleCurrency(1000 - user.currency, false, "test");
            var pack = app.GetInstance<IPricing>().coinPackages[0];
            var coins = user.coin;
            var hud = UnityEngine.Object.FindObjectOfType<AppHUDView>();
            hud.OnAddCoin();
            Boot.Run(30);
            Assert.EndsWith("|AddCoin", app.GetInstance<IUIFlow>().screenStack);
            // While the shop is up the top bar's add buttons are off.
            Assert.False(hud.addCurrencyButton.activeSelf);

            var view = UnityEngine.Object.FindObjectOfType<AddCoinView>();
            view.OnBuyCoin(0);
            Boot.Run(30);
            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            Boot.Run(30);
            view.OnClose();
            Boot.Run(30);

            Assert.Equal(1000 - pack.price, user.currency);
            // The coins gained are the package's base amount plus its extra amount.
            Assert.Equal(coins + pack.amountGained + pack.subGained, user.coin);
            // Closing the shop is what turns the top bar's add buttons back on.
            Assert.True(hud.addCurrencyButton.activeSelf);
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(1000 - pack.price, again.currency);
            Assert.Equal(coins + pack.amountGained + pack.subGained, again.coin);
        }

        [Fact]
        public void ConfirmingTheTopUpNoticeOfTheCoinShopOpensTheDiamondShop()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // Empties the balance, so OnBuyCoin(0) cannot be afforded and the dialog that opens is
            // the top-up notice.
            user.HandleCurrency(-user.currency, false, "test");
            var coins = user.coin;
            UnityEngine.Object.FindObjectOfType<AppHUDView>().OnAddCoin();
            Boot.Run(30);
            UnityEngine.Object.FindObjectOfType<AddCoinView>().OnBuyCoin(0);
            Boot.Run(30);
            Assert.EndsWith("|AddCoin|Common", app.GetInstance<IUIFlow>().screenStack);

            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            Boot.Run(30);

            // Confirming the notice puts the diamond shop on top of the coin shop, the notice is
            // gone, and no coins were spent.
            Assert.EndsWith("|AddCoin|AddCurrency", app.GetInstance<IUIFlow>().screenStack);
            Assert.True(UnityEngine.Object.FindObjectOfType<AddCurrencyView>().gameObject.activeInHierarchy);
            Assert.Equal(coins, user.coin);
        }

        [Fact]
        public void AShopShownAgainAfterItWasClosedGetsANewScreenThatWorks()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var hud = UnityEngine.Object.FindObjectOfType<AppHUDView>();
            hud.OnAddCoin();
            Boot.Run(30);
            UnityEngine.Object.FindObjectOfType<AddCoinView>().OnClose();
            Boot.Run(30);

            // The second open must give a new view whose handler still reaches the logic behind
            // it. Without that, OnBuyCoin would open no dialog.
            hud.OnAddCoin();
            Boot.Run(30);
            UnityEngine.Object.FindObjectOfType<AddCoinView>().OnBuyCoin(0);
            Boot.Run(30);

            // The new screen's button reached the mediator: the package is chosen and a dialog (confirm, or top up) is up.
            Assert.EndsWith("|AddCoin|Common", app.GetInstance<IUIFlow>().screenStack);
            // Checks that the chosen package is the very pricing object, compared by reference.
            Assert.Same(app.GetInstance<IPricing>().coinPackages[0], app.GetInstance<ICoin>().currentPackage);
        }

        [Fact]
        public void BuyingEnergyWithDiamondsAddsTheEnergyAndSaves()
        {
            var save = AppStart.NewSave();
            // Started without going to the map, so the app sits on the home screen. That is why
            // the whole stack is exactly "Home|GetEnergy".
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            var pack = app.GetInstance<IPricing>().energyPackages[1];
            user.HandleCurrency(1000, false, "test");
            // With energy at 0, the energy afterwards equals the package amount exactly.
            user.energy = 0;
            app.GetInstance<ManagedViewEventSignal>().Dispatch("!GetEnergy");
            Boot.Run(30);
            Assert.Equal("Home|GetEnergy", app.GetInstance<IUIFlow>().screenStack);

            UnityEngine.Object.FindObjectOfType<GetEnergyView>().OnBuyEnergy();
            // This shop buys without a confirm dialog, so a single run after the tap is enough.
            Boot.Run(15);

            Assert.Equal(pack.amountGained, user.energy);
            Assert.Equal(1000 - pack.price, user.currency);
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(1000 - pack.price, again.currency);
            // The reloaded energy is only checked as a lower bound, not for equality.
            Assert.True(again.energy >= pack.amountGained);
        }
    }
}
