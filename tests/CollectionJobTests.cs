/*
 * Each test drives a home-screen job through the view methods its buttons call. It then checks the
 * player's state in the running app, and usually again in a second app started from the same save,
 * which shows the change was saved and not only held in memory. Open shows a screen through its
 * managed-view event and finds the view once frames have run. Draw plays a gacha draw from button
 * to result. Tests needing a server-side activity run inside AppStart.WhileTheBackendRuns. Each
 * test makes its own save with AppStart.NewSave, so no player state carries between tests.
 */
using System;
using System.Linq;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The collection jobs from an app started as Unity starts it (on the home screen): the gacha, the event shop, the
    // avatars and the My Page room.
    public class CollectionJobTests
    {
        /// <summary>
        /// Dispatches a "!Show…" event name, runs 30 frames, then returns the first active object
        /// of type T that Unity finds, or null if none is active by then.
        /// </summary>
        private static T Open<T>(IInjectionBinder app, string ev) where T : Component
        {
            app.GetInstance<ManagedViewEventSignal>().Dispatch(ev);
            Boot.Run(30);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // A gacha draw as the player makes it: the draw button, then skipping the capsule's animation.
        private static void Draw(GachaView view, Action button)
        {
            button();
            Boot.Run(30);
            // The skip comes only after 30 frames have let the capsule start, and the 90 frames
            // after it let the draw's result reach the user data that the asserts read.
            view.SkipSwfMC();
            Boot.Run(90);
        }

        [Fact]
        public void ACoinGachaDrawSpendsTheCoinsAndKeepsTheItemInTheSave()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            // Gives a balance of 1000 coins, the figure the asserts below subtract the cost from.
            user.HandleCoin(0, 1000);
            var view = Open<GachaView>(app, "!ShowGacha");
            // The screen stack joins the open screens with "|", so this means the gacha is on top
            // of the home screen.
            Assert.Equal("Home|Gacha", app.GetInstance<IUIFlow>().screenStack);
            // The cost comes from pricing, so the expected balance follows whatever price is
            // configured.
            var cost = app.GetInstance<IPricing>().gachaCoinCost;

            Draw(view, view.CurrencyGacha);

            Assert.Equal(1000 - cost, user.coin);
            // Single throws unless exactly one item was drawn.
            var item = user.gachaData.GetAllItems().Single();
            // The drawn item is mapped to the avatar it belongs to, and that avatar's list must
            // hold it too.
            var avatar = app.GetInstance<IAvatarItemDic>().GetAvatarItemByID(item).GetAvatarID();
            Assert.Contains(item, user.avatarData.GetItemIDOfAvatar(avatar));
            // The second app reads the same save from disk.
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(1000 - cost, again.coin);
            Assert.Equal(new[] { item }, again.gachaData.GetAllItems());
        }

        [Fact]
        public void FightOnTheAvatarScreenMakesTheShownAvatarTheFightingOneAndSavesIt()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            // The map gives the player the avatars that the levels reached open (4001 opens at level 10).
            user.avatarData.AddAvatarByID(new System.Collections.Generic.List<int> { 4001 });
            var chosen = 0;
            // Records the id the signal carries, to check the view dispatched it.
            app.GetInstance<UpdateFightAvatarSignal>().AddListener(id => chosen = id);
            var view = Open<AvatarView>(app, "!ShowAvatar");
            Assert.Equal("Home|Avatar", app.GetInstance<IUIFlow>().screenStack);

            // The asserts below expect tab 4 to show avatar 4001, the one added above.
            view.OnTabClick(4);
            Boot.Run(30);
            view.OnFight();
            Boot.Run(30);

            Assert.Equal(4001, chosen);
            Assert.Equal(4001, user.avatarData.currentFightAvatarID);
            // Fighting closes the avatar screen back to home.
            Assert.Equal("Home", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(4001, AppStart.StartApp(save).GetInstance<IUser>().avatarData.currentFightAvatarID);
        }

        [Fact]
        public void ACreditExchangeOfAFullBarGivesAnItemNotYetOwned()
        {
            // A player who owns the pool's first item and has filled the credit bar (100) opens the gacha: the exchange
            // shows the item lacked, which the player picks.
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            // Owns 300101 from pool 1, so the only item of the pool still lacked is 300102.
            user.gachaData.AddGachaItemOfPool(1, 300101);
            user.gachaData.gachaCredit = 100;
            var view = Open<GachaView>(app, "!ShowGacha");
            // Further frames so the exchange items are shown before the first one is checked.
            Boot.Run(60);
            var item = view.creditExchageItems[0].gameObject;
            Assert.True(item.activeInHierarchy);

            view.OnClickCreditItem(item);
            Boot.Run(120);

            // The exchange spends the whole bar: 100 down to 0.
            Assert.Equal(0, user.gachaData.gachaCredit);
            Assert.Contains(300102, user.gachaData.GetAllItems());
            Assert.Contains(300102, AppStart.StartApp(save).GetInstance<IUser>().gachaData.GetAllItems());
        }

        [Fact]
        public void TheSendHeartGachaSpendsAvatarHeartsOnAnItemOfTheEventsPool()
        {
            // The backend runs the send-heart gacha (activity 120) for event 5, whose shipped pool is the one avatar item.
            AppStart.WhileTheBackendRuns(AppStart.Activity(120, "5,10"), () =>
            {
                var save = AppStart.NewSave();
                var app = AppStart.StartApp(save);
                var user = app.GetInstance<IUser>();
                var cost = app.GetInstance<ISettings>().sendAvatarCost;
                // One heart more than a draw costs, so exactly 1 left afterwards proves the draw
                // took exactly the cost.
                user.avatarHeart = cost + 1;
                var view = Open<SendHeartAvatarView>(app, "!ShowSendHeart");
                Assert.Equal("Home|SendHeartAvatar", app.GetInstance<IUIFlow>().screenStack);

                view.CurrencyGacha();
                Boot.Run(30);
                view.SkipSwfMC();
                Boot.Run(90);

                Assert.Equal(1, user.avatarHeart);
                Assert.Contains(300101, user.avatarData.GetItemIDOfAvatar(3001));
                var again = AppStart.StartApp(save).GetInstance<IUser>();
                Assert.Equal(1, again.avatarHeart);
                // The send-heart item is kept in the same gacha item list as normal draws.
                Assert.Equal(new[] { 300101 }, again.gachaData.GetAllItems());
            });
        }

        [Fact]
        public void TheSendHeartGachaOpenedAfterTheNormalGachaPastLevel60FindsItsThemesAndDraws()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(120, "5,10"), () =>
            {
                var app = AppStart.StartApp(AppStart.NewSave());
                var user = app.GetInstance<IUser>();
                // Past level 60 the normal gacha draws from its second pool.
                user.GMSetMaxLevel("60");
                // A theme 5 pool entry of item 300101 at 100 percent, so the draw can only yield
                // 300101.
                app.GetInstance<IEventGachaItemDic>().Update(Alsanor.Foundation.Json.JSON.Deserialize(
                    "{\"content\":[{\"id\":1,\"item_id\":300101,\"theme_id\":5,\"percent\":100}]}"));
                // Exactly one draw's worth of hearts, so a draw that happened leaves 0.
                user.avatarHeart = app.GetInstance<ISettings>().sendAvatarCost;
                // ErrorsWhile collects what was logged as errors during the block; the empty
                // string below means none were.
                var errors = AppStart.ErrorsWhile(() =>
                {
                    // The normal gacha is opened first, before the send-heart screen; that order
                    // is the case under test.
                    Open<GachaView>(app, "!ShowGacha");
                    var view = Open<SendHeartAvatarView>(app, "!ShowSendHeart");

                    view.CurrencyGacha();
                    Boot.Run(30);
                    view.SkipSwfMC();
                    Boot.Run(90);
                });

                Assert.Equal("", errors);
                Assert.Equal(0, user.avatarHeart);
                Assert.Contains(300101, user.avatarData.GetItemIDOfAvatar(3001));
            });
        }

        [Fact]
        public void BuyingInTheEventShopSpendsTheEventCurrencyGivesTheRewardAndSaves()
        {
            // The backend runs an event shop (activity 500) for event 7; its shipped item is one energy for 3 of its currency.
            AppStart.WhileTheBackendRuns(AppStart.Activity(500, "7,0"), () =>
            {
                var save = AppStart.NewSave();
                var app = AppStart.StartApp(save);
                var user = app.GetInstance<IUser>();
                // 5 of event 7's currency against a price of 3 leaves 2.
                user.eventShopData.AddEventCurrency(7, 5);
                var energy = user.energy;
                var view = Open<EventShopView>(app, "!ShowEventShop");
                Assert.Equal("Home|EventShop", app.GetInstance<IUIFlow>().screenStack);
                // Single fails unless the shop lists exactly one item.
                var item = view.itemViews.Single();
                Assert.True(item.buyBtn.gameObject.activeSelf);

                view.OnSelect(item);
                Boot.Run(30);

                Assert.Equal(2, user.eventShopData.GetEventCurrency(7));
                Assert.Equal(energy + 1, user.energy);
                // Bought as often as it may be, the item shows sold out.
                Assert.True(view.itemViews.Single().soldOutNode.activeSelf);
                var again = AppStart.StartApp(save).GetInstance<IUser>();
                Assert.Equal(2, again.eventShopData.GetEventCurrency(7));
                // The bought count of item 1 in event 7's shop is saved as 1.
                Assert.Equal(1, again.eventShopData.GetShopItemNum(7, 1));
            });
        }

        [Fact]
        public void TheMyPageSharePanelClosesOnceANetworkIsPicked()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            // What the room's share button dispatches.
            var view = Open<MypageShareView>(app, "!ShowMypageShare");
            Assert.Equal("Home|MypageShare", app.GetInstance<IUIFlow>().screenStack);
            Assert.True(view.gameObject.activeInHierarchy);

            // Picks the LINE button of the panel.
            view.OnLine();
            Boot.Run(30);

            Assert.Equal("Home", app.GetInstance<IUIFlow>().screenStack);
        }

        // Faults the jobs rest on.

        [Fact]
        public void AFirstTicketDrawDrawsFromTheTicketPool()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            user.gachaData.gachaTicket = 2;
            var view = Open<GachaView>(app, "!ShowGacha");

            Draw(view, view.TicketGacha);

            // One ticket of the two is spent.
            Assert.Equal(1, user.gachaData.gachaTicket);
            Assert.Equal(new[] { 300101 }, user.gachaData.GetAllItems());
        }

        [Fact]
        public void ADrawOfAnItemAlreadyOwnedGivesCreditTowardsTheExchange()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            user.HandleCoin(0, 1000);
            var view = Open<GachaView>(app, "!ShowGacha");
            var cost = app.GetInstance<IPricing>().gachaCoinCost;

            // The second coin draw draws the item the first gave.
            Draw(view, view.CurrencyGacha);
            Draw(view, view.CurrencyGacha);

            // Two draws, two costs: 1000 - 2 × cost.
            Assert.Equal(1000 - 2 * cost, user.coin);
            // The repeated item is not added twice.
            Assert.Equal(new[] { 300101 }, user.gachaData.GetAllItems());
            // The single duplicate accounts for all 20 credit.
            Assert.Equal(20, user.gachaData.gachaCredit);
        }
    }
}
