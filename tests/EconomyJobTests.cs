using System;
using System.IO;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The economy jobs from an app started as Unity starts it (on the home screen): buy diamonds with real money, buy coins
    // with diamonds, buy energy with diamonds.
    public class EconomyJobTests
    {
        [Fact]
        public void BuyingDiamondsWithMoneyEndsInTheFailedPurchasePathAndCreditsNothing()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            var before = user.currency;
            app.GetInstance<ManagedViewEventSignal>().Dispatch("!AddCurrency");
            Boot.Run(30);
            Assert.Equal("Home|AddCurrency", app.GetInstance<IUIFlow>().screenStack);
            UnityEngine.Purchasing.UnityPurchasing.testPurchasesPay = false;
            var failed = 0;
            IAPService.Instance.OnPurchaseFaildCallback += () => failed++;

            // No class implements IAddCurrencyView, so the test does what a package's buy button does.
            IAPService.Instance.PurchaseProduct(app.GetInstance<IPricing>().packages[0].productIdentifier);
            Boot.Run(30);

            Assert.Equal(1, failed);
            Assert.Equal(before, user.currency);
        }

        [Fact]
        public void BuyingCoinsWithDiamondsSpendsDiamondsAndSavesTheCoins()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            user.HandleCurrency(1000, false, "test");
            app.GetInstance<ManagedViewEventSignal>().Dispatch("!AddCoin");
            Boot.Run(30);
            Assert.Equal("Home|AddCoin", app.GetInstance<IUIFlow>().screenStack);
            var pack = app.GetInstance<IPricing>().coinPackages[0];

            // No class implements IAddCoinView, so the test does what the first package's button and its confirm do.
            app.GetInstance<ICoin>().currentPackage = pack;
            app.GetInstance<BuyCoinSignal>().Dispatch(true);
            Boot.Run(5);

            Assert.Equal(1000 - pack.price, user.currency);
            Assert.Equal(pack.amountGained + pack.subGained, user.coin);
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(1000 - pack.price, again.currency);
            Assert.Equal(pack.amountGained + pack.subGained, again.coin);
        }

        [Fact]
        public void BuyingEnergyWithDiamondsAddsTheEnergyAndSaves()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            var pack = app.GetInstance<IPricing>().energyPackages[1];
            user.HandleCurrency(1000, false, "test");
            user.energy = 0;
            app.GetInstance<ManagedViewEventSignal>().Dispatch("!GetEnergy");
            Boot.Run(30);
            Assert.Equal("Home|GetEnergy", app.GetInstance<IUIFlow>().screenStack);

            UnityEngine.Object.FindObjectOfType<GetEnergyView>().OnBuyEnergy();
            Boot.Run(15);

            Assert.Equal(pack.amountGained, user.energy);
            Assert.Equal(1000 - pack.price, user.currency);
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(1000 - pack.price, again.currency);
            Assert.True(again.energy >= pack.amountGained);
        }
    }
}
