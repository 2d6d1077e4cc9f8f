using System;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The refill jobs from an app started as Unity starts it, on the map with its top bar: the energy shop (diamonds or a
    // video), the lives shop, and the reward for time kept online.
    public class EnergyJobTests
    {
        private static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        [Fact]
        public void TheTopBarsEnergyShopSellsAPackageForDiamondsAfterTheConfirmAndSaves()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            var pack = app.GetInstance<IPricing>().energyPackages[2];
            user.HandleCurrency(1000 - user.currency, false, "test");
            user.energy = 0;
            Find<AppHUDView>().OnAddEnergy();
            Boot.Run(30);
            Assert.EndsWith("|AddEnergy", app.GetInstance<IUIFlow>().screenStack);

            Find<AddEnergyView>().OnBuyEnergy(2);
            Boot.Run(30);
            Find<CommonView>().OnConfirmClick();
            Boot.Run(30);

            Assert.Equal(pack.amountGained, user.energy);
            Assert.Equal(1000 - pack.price, user.currency);
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(1000 - pack.price, again.currency);
            Assert.True(again.energy >= pack.amountGained);
        }

        [Fact]
        public void TheEnergyShopsVideoGivesItsEnergyForNoDiamondsAndCountsTheView()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            var reward = app.GetInstance<IRewardDic>().GetItemByID(app.GetInstance<IAdConfigDic>().GetAdConfig(AdType.AddEnergyType).rewardID);
            var currency = user.currency;
            user.energy = 0;
            var finished = 0;
            AdService.Instance.onFinishVedio += () => finished++;
            Find<AppHUDView>().OnAddEnergy();
            Boot.Run(30);
            var view = Find<AddEnergyView>();

            view.OnPlayAd();
            Boot.Run(30);
            Find<CommonView>().OnConfirmClick();
            Boot.Run(30);

            Assert.Equal(1, finished);
            Assert.Equal(reward.num, user.energy);
            Assert.Equal(currency, user.currency);
            // The next view waits for the ad's interval.
            Assert.False(view.vedioAdCollider.enabled);
            Assert.Equal(1, AppStart.StartApp(save).GetInstance<IUser>().lastVedioAdTimes_2);
        }

        // Out of lives (the next one due in 15 minutes), Start on level 1's start screen (a first start opens it by itself)
        // offers the lives shop before any energy is spent; its refill, for the refill price, starts the level.
        [Fact]
        public void AStartWithNoLivesOffersTheLivesRefillFirstAndStartsAfterIt()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            var price = app.GetInstance<IPricing>().refillLivesPrice;
            var energy = user.energy;
            user.HandleCurrency(100 - user.currency, false, "test");
            user.lives = 0;
            user.nextLiveAt = Alsanor.ThreadSafe.Time.EpochTime() + 15 * 60;
            AppStart.Tap<PreStartView>(view => view.OnStart());
            Assert.EndsWith("|AddLives", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(energy, user.energy);

            AppStart.Tap<AddLivesView>(view => view.OnBuyLives());
            Assert.Equal(app.GetInstance<ISettings>().maxLives, user.lives);
            Assert.Equal(100 - price, user.currency);

            Assert.Equal(PhaseType.ReceivingInput, AppStart.WaitForBoard().GetInstance<IGamePhases>().currentType);
            Assert.Equal(energy - 1, user.energy);
            Assert.Equal(100 - price, AppStart.StartApp(save).GetInstance<IUser>().currency);
        }

        [Fact]
        public void AMinuteOnlineWithTheKeepOnlineActivityGivesTheDaysRewardAndSaves()
        {
            // The backend runs the keep-online activity (82) from two days ago to two days on.
            AppStart.WhileTheBackendRuns(AppStart.Activity(82, ""), () =>
            {
                var save = AppStart.NewSave();
                var app = AppStart.StartOnMap(save);
                var user = app.GetInstance<IUser>();
                var currency = user.currency;
                var hud = Find<BottomAppHUDView>();

                // The day's reward (keeponline_config: reward 2, one diamond) is ready after a minute online.
                Boot.Run(60 * 30);
                hud.OnGetKeepOnlineReward();
                Boot.Run(30);

                Assert.Equal(currency + 1, user.currency);
                Assert.Equal(0, user.keepOnlineData.currentId);
                Assert.EndsWith("|Common", app.GetInstance<IUIFlow>().screenStack);
                Assert.Equal(app.GetInstance<ILocalizationService>().GetText("keep_online_done"), hud.keepOnlineLabel.text);
                var again = AppStart.StartApp(save).GetInstance<IUser>();
                Assert.Equal(currency + 1, again.currency);
                Assert.NotEqual(0, again.keepOnlineData.hasGotId);
                Assert.Equal(user.keepOnlineData.hasGotId, again.keepOnlineData.hasGotId);
            });
        }
    }
}
