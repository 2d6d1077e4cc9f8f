/*
 * Runs the add-energy popup. WireUp subscribes the view events and the app-wide UI refresh signal,
 * and TearDown removes them. RefreshView fills the view with either the normal or the discounted
 * energy packages. Purchases go through the shared common-confirm popup: BuyEnergy stores the
 * chosen package in energy.currentPackage, and the confirm callback reads it back later. The
 * ask-friends path loads the friend list from the server, puts the official accounts in front, and
 * opens either the friend picker or a no-friends notice. The rewarded-video part estimates current
 * server time from the last sync plus elapsed real time, and uses it to enforce a daily count and
 * a cool-down that are saved on the user.
 */
using AppsFlyerSDK;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using System.Linq;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.ThreadSafe;
using Pitaya.Services;

namespace TorreDor
{
    public class AddEnergyMediator : ManagedMediator<IAddEnergyView>
    {
        /// <summary>
        /// Seconds of visible time between calls to UpdateEnergyTimer. _timeElapse adds up frame
        /// deltas until it passes this value.
        /// </summary>
        private const float UPDATE_INTERVAL = 0.2f;
        private float _timeElapse;

        /// <summary>
        /// Copied from activity.discountEnergy on every RefreshView. BuyEnergy uses it to choose
        /// which package list the view's index points into, so it has to match the list the view
        /// was built from.
        /// </summary>
        private bool isDiscountCoin;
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
        public ITickService tickService { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        [Inject]
        public BuyEnergySignal buyEnergy { get; set; }

        [Inject]
        public IMFS mfs { get; set; }

        [Inject]
        public IEnergy energy { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public IActivityConfig activity { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

        /// <summary>
        /// Each subscription made here has a matching removal in TearDown. A handler added here but
        /// not removed there would keep receiving events after teardown.
        /// </summary>
        protected override void WireUp()
        {
            updateAppUI.AddListener(RefreshView);
            tickService.onFrameUpdate += OnUpdate;
            view.onClose += Close;
            view.onAskFriends += AskFriends;
            view.onBuyEnergy += BuyEnergy;
            view.onVedioAdFinish += OnVedioAdFinish;
            view.onShowVedioAd += OnShowVedioAd;

        }
        /// <summary>
        /// Esc takes the same path as the close button, so the sound plays and the HUD changes are
        /// undone.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            Close();
        }

        protected override void TearDown()
        {
            updateAppUI.RemoveListener(RefreshView);
            tickService.onFrameUpdate -= OnUpdate;
            view.onClose -= Close;
            view.onAskFriends -= AskFriends;
            view.onBuyEnergy -= BuyEnergy;
            view.onVedioAdFinish -= OnVedioAdFinish;
            view.onShowVedioAd -= OnShowVedioAd;
        }


        /// <summary>
        /// Receives the index of the tapped package. If the user has enough currency, it opens a
        /// confirm popup whose callback performs the purchase. If not, it shows a
        /// not-enough-currency popup that leads to the currency shop.
        /// </summary>
        private void BuyEnergy(int index)
        {

            if (!isDiscountCoin)
            {
                energy.currentPackage = pricing.energyPackages[index];
            }
            else
            {
                energy.currentPackage = pricing.discountEnergyPackages[index];
            }

            // The check uses >=, so a balance exactly equal to the price (100 against 100) counts
            // as affordable.
            if (user.currency >= energy.currentPackage.price)
            {
                if (energy.currentPackage.infiniteTime > 0)
                {
                    commonConfirmContext.btnLabel = localizationService.GetText("common_confirm");
                    commonConfirmContext.cancleBtnLabel = localizationService.GetText("ui_level_lock_fp_confirm_button_back");

                    commonConfirmContext.num = energy.currentPackage.price;
                    commonConfirmContext.shopIcon = energy.currentPackage.iconId;
                    commonConfirmContext.descLabel = "[7E634DFF]" + energy.currentPackage.amountGained.ToString() + localizationService.GetText("shop_infinite_energy_new");
                    commonConfirmContext.titleLabel = localizationService.GetText("buy_energy_confirm_title");

                    // The callback reads energy.currentPackage when the user confirms, not when
                    // the callback is built. Currency is deducted here, a BUY_ITEM mission update
                    // carries the price, and the infinite-heart end time grows by infiniteTime
                    // plus subGained.
                    commonConfirmContext.callback = () =>
                    {
                        user.HandleCurrency(-energy.currentPackage.price, false, "infiniteTime");
                        payCheckMissionDone.Dispatch(new MissionVO(MissionType.BUY_ITEM, 0, energy.currentPackage.price));
                            user.AddInfiniteHeartEndDateTime(energy.currentPackage.infiniteTime + energy.currentPackage.subGained);
                    };
                    commonConfirmContext.state = 13;
                    managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);
                }
                else
                {
                    commonConfirmContext.btnLabel = localizationService.GetText("common_confirm");
                    commonConfirmContext.cancleBtnLabel = localizationService.GetText("ui_level_lock_fp_confirm_button_back");

                    commonConfirmContext.num = energy.currentPackage.price;
                    commonConfirmContext.shopIcon = energy.currentPackage.iconId;
                    commonConfirmContext.descLabel = "[7E634DFF]" + energy.currentPackage.amountGained + localizationService.GetText("shop_number");
                    commonConfirmContext.titleLabel = localizationService.GetText("buy_energy_confirm_title");
                    // Finite packages are not charged here; the purchase is handed to
                    // BuyEnergySignal.
                    commonConfirmContext.callback = () =>
                    {
                        buyEnergy.Dispatch(true);
                    };
                    commonConfirmContext.state = 13;
                    managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);
                }
                // The package price is reported to AppsFlyer as af_quantity right after the popup
                // is requested, not from the confirm callback. Any SDK exception is logged and
                // swallowed so the popup flow continues.
                try
                {
                    Dictionary<string, string> eventValue = new Dictionary<string, string>();
                    eventValue.Add("af_quantity", energy.currentPackage.price.ToString());
                    AppsFlyer.trackRichEvent("af_buy_energy", eventValue);
                }
                catch (Exception e)
                {
                    Debug.LogError("AppsFlyer:trackRichEvent Error");
                }

            }
            else
            {
                commonConfirmContext.descLabel = localizationService.GetText("code_noenough_dia");
                commonConfirmContext.icon = "hud_d_icon";
                commonConfirmContext.num = 0;
                commonConfirmContext.state = 2;
                // The shop's completeHandler re-enters BuyEnergy with the captured index. After
                // buying currency, the player returns to the same package: its confirm popup
                // appears, or this notice again if the balance is still short.
                commonConfirmContext.callback = () =>
                {
                    buyCurrencyEnvironment.completeHandler = (a) =>
                    {
                        BuyEnergy(index);
                    };
                    managedViewEvent.Dispatch(PopupActionEvent.AddCurrency);
                };
                managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);
            }

        }

        /// <summary>
        /// Sets the HUD panel sorting order to 100 and hides the add sprite while the popup is
        /// open. Close and the ask-friends path set them back to 5 and active.
        /// </summary>
        public override void RefreshView()
        {
            ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 100;
            ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(false);
            view.titleText = localizationService.GetText("ui_addenergy_title");

            // This is set before the view is filled, so BuyEnergy indexes the same list that the
            // view displays.
            isDiscountCoin = activity.discountEnergy;
            view.UpdateEnergyPackages(
                pricing.energyPackages,
                pricing.discountEnergyPackages,
                settings.facebookRequestEnergyAmout,
                settings.energyAutoRefillAmount,
                localizationService,
                activity.discountEnergy
            );
            UpdateEnergyTimer();
            // With ads on and no server sync yet, a time request is sent and its response calls
            // RefreshAdView again. RefreshAdView also runs right away with whatever serverDate is
            // already stored.
            if (adConfigDic.IsAdOn())
            {
                if (!pitayaService.isServerConect)
                {
                    pitayaService.getServerDate(RespGetServerDate);
                }
                RefreshAdView();
            }
            else
            {
                // With ads off, the video button gets the same inactive call used when the daily
                // limit has been reached.
                view.SetVedioAdActive(false, DateTime.Now, DateTime.Now, true);
            }
        }

        /// <summary>
        /// Called every frame by tickService, but time only accumulates while the view is visible.
        /// At 60 fps (deltas of about 0.0167), the total first passes 0.2 on the 13th frame at
        /// about 0.217. It then resets to 0, so the overshoot is dropped.
        /// </summary>
        void OnUpdate(float deltaTime)
        {
            if (_viewState == UIFlow.ViewState.Visible)
            {
                _timeElapse += deltaTime;

                if (_timeElapse > UPDATE_INTERVAL)
                {
                    UpdateEnergyTimer();
                    _timeElapse = 0;
                }
            }
        }

        void UpdateEnergyTimer()
        {
            var timeSpan = TimeSpan.FromSeconds(user.nextEnergyAt - Alsanor.ThreadSafe.Time.EpochTime());
            if (user.energy < energy.maxEnergy)
            {
                var seconds = timeSpan.TotalSeconds;
            }
        }

        /// <summary>
        /// Dispatches the close event prefixed with this screen's id, then undoes the HUD sprite
        /// and sorting-order changes made in RefreshView.
        /// </summary>
        void Close()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(_screenId + PopupActionEvent.Close);
            ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(true);
            ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 5;
        }

        /// <summary>
        /// There is no Facebook login check here, unlike AddLivesMediator. The friend-list request
        /// goes straight to the server, and LoadAllDataCallBack decides which popup opens.
        /// </summary>
        void AskFriends()
        {
            audioService.Play(AudioId.NeutralButton);
            pitaya.getFriendList(FriendType.AllFriend, LoadAllDataCallBack);
        }

        [Inject]
        public IPitayaService pitayaService { get; set; }

        [Inject]
        public IAdConfigDic adConfigDic { get; set; }

        [Inject]
        public IRewardDic rewardDic { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public IRewardHelper rewardHelper { get; set; }

        /// <summary>
        /// Rebuilds user.allFriends from the server response. Clear runs only after status 200 has
        /// been read, so on any other status the earlier contents stay, and official accounts are
        /// still inserted in front. Each Insert(0) puts its entry first, so entries from
        /// officialAccouts end up ahead of officalAcount2, which is ahead of officalAcount1.
        /// </summary>
        public void LoadAllDataCallBack(string json)
        {
            try
            {
                JSONNode response = JSON.Deserialize(json);
                if (response.GetInt("status", 0) == 200)
                {
                    JSONArray collection = response.GetCollection("content", null);
                    FriendData friendData = null;
                    user.allFriends.Clear();
                    foreach (JSONNode friendNode in collection)
                    {
                        friendData = new FriendData();
                        friendData.fb_id = friendNode.GetString("fb_id", null);
                        friendData.uid = friendNode.GetString("uid", null);
                        friendData.level = friendNode.GetInt("level", 0);
                        friendData.stars = friendNode.GetInt("stars", 0);
                        friendData.name = friendNode.GetString("name", null);
                        friendData.avatar = friendNode.GetInt("avatar", 0);
                        friendData.banner = friendNode.GetString("banner", null);
                        user.allFriends.Add(friendData);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to load friend data: " + json, ex.Message);
            }
            if (!string.IsNullOrEmpty(user.officalAcount1))
            {
                FriendData officialFriend = new FriendData();
                officialFriend.name = settings.officalAccout1_name;
                officialFriend.uid = user.officalAcount1;
                officialFriend.stars = settings.officalAccout1_star;
                officialFriend.rank = 0;
                officialFriend.fb_id = null;
                officialFriend.level = settings.officalAccout1_level;
                officialFriend.is_local = false;
                officialFriend.avatar = settings.officalAccout1_avatar;
                officialFriend.banner = settings.officialAccout1_bg;
                user.allFriends.Insert(0, officialFriend);
            }
            if (!string.IsNullOrEmpty(user.officalAcount2))
            {
                FriendData officialFriend = new FriendData();
                officialFriend.name = settings.officalAccout2_name;
                officialFriend.uid = user.officalAcount2;
                officialFriend.stars = settings.officalAccout2_star;
                officialFriend.rank = 0;
                officialFriend.fb_id = null;
                officialFriend.level = settings.officalAccout2_level;
                officialFriend.is_local = false;
                officialFriend.avatar = settings.officalAccout2_avatar;
                officialFriend.banner = settings.officialAccout2_bg;
                user.allFriends.Insert(0, officialFriend);
            }
            // Each uid is looked up in settings.officialAccouts, and that same index reads the
            // parallel name, star, level, avatar and background lists. Those lists must stay
            // aligned and must contain every uid the user holds.
            for (int i = 0; i < user.officialAccouts.Count; i++)
            {
                FriendData officialFriend = new FriendData();
                string accountUid = user.officialAccouts[i];
                int index = settings.officialAccouts.IndexOf(accountUid);
                officialFriend.name = settings.officialAccout_names[index];
                officialFriend.uid = accountUid;
                officialFriend.stars = settings.officialAccout_stars[index];
                officialFriend.rank = 0;
                officialFriend.fb_id = null;
                officialFriend.level = settings.officialAccout_levels[index];
                officialFriend.is_local = false;
                officialFriend.avatar = settings.officialAccout_avatars[index];
                officialFriend.banner = settings.officialAccouts_bg[index];
                user.allFriends.Insert(0, officialFriend);
            }
            // If the list is still empty after the official accounts are added, the no-friends
            // notice opens. Otherwise the HUD is restored and the friend picker opens with type
            // ask_for_energy.
            if (user.allFriends == null || user.allFriends.Count == 0)
            {
                ShowCommonView();
            }
            else
            {
                ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(true);
                ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 5;
                mfs.type = "ask_for_energy";
                mfs.includeUsersPlayingGame = true;
                managedViewEvent.Dispatch(_screenId + PopupActionEvent.AskFriends);
            }
        }

        /// <summary>
        /// The notice's button restores the HUD and leads to a rank screen. It picks the event
        /// variant when EventWorldMap is anywhere on the screen stack.
        /// </summary>
        private void ShowCommonView()
        {
            commonConfirmContext.btnLabel = localizationService.GetText("MFS_nofriends_button");
            commonConfirmContext.descLabel = localizationService.GetText("MFS_nofriends_desc");
            commonConfirmContext.titleLabel = "";
            commonConfirmContext.callback = () =>
            {
                ModelInstance.Instance.uIState.addSprite.SetAddSpriteActive(true);
                ModelInstance.Instance.uIState.addSprite.appHudPanel.sortingOrder = 5;
                if (uiFlow.screenStack.Contains("EventWorldMap"))
                {
                    managedViewEvent.Dispatch(PopupActionEvent.ForceShowRankEvent);
                }
                else
                {
                    managedViewEvent.Dispatch(PopupActionEvent.ForceShowRank);
                }
            };
            commonConfirmContext.state = 0;
            managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);
        }

        /// <summary>
        /// Stores the server clock used by the ad cool-down.
        /// </summary>
        void RespGetServerDate(string json)
        {
            try
            {
                JSONNode response = JSON.Deserialize(json);
                if (response.GetInt("status", 0) == 200)
                {
                    // content is read as seconds and multiplied by 1000 for the millisecond
                    // converter, then shifted by nine hours; for example, 1,000,000 seconds
                    // becomes 1,000,000,000 ms. realtimeSinceStartup is saved alongside it, so
                    // later "now" is serverDate plus the real time elapsed since this sync.
                    long serverSeconds = response.GetLong("content", 0L);
                    pitayaService.serverDate = pitayaService.DateTimeFromUnixTimestampMillis(serverSeconds * 1000).AddHours(9.0);
                    pitayaService.gameTimeOfLastSynServer = UnityEngine.Time.realtimeSinceStartup;
                    pitayaService.isServerConect = true;
                    RefreshAdView();
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to parse getServerTime : " + json, ex.Message);
            }
        }

        /// <summary>
        /// Shows the reward from the AddEnergyType ad config in a confirm popup. The callback
        /// continues only if AdService reports an ad ready; otherwise it returns without granting
        /// or counting anything.
        /// </summary>
        void OnShowVedioAd()
        {
            var config = adConfigDic.GetAdConfig(AdType.AddEnergyType);
            var reward = rewardDic.GetItemByID(config.rewardID);
            commonConfirmContext.descLabel= localizationService.GetText(reward.desc_key);
            commonConfirmContext.icon = reward.icon;
            commonConfirmContext.num = reward.num;
            commonConfirmContext.btnLabel = localizationService.GetText("popupnotice_confirm");
            commonConfirmContext.state = 1;
            commonConfirmContext.showCloseBtn = true;
            commonConfirmContext.callback = ()=> {

                if(AdService.Instance!=null&& AdService.Instance.IsAdReady())
                {
                    // Playback is queued on the main thread with UPDATE_INTERVAL passed along.
                    // Audio is then muted until OnVedioAdFinish restores the user's music and
                    // sound settings.
                    Loom.QueueOnMainThread(() => {
                        AdService.Instance.PlayAd("AddEnergy");
                    }, UPDATE_INTERVAL);


                    audioService.SetUserPreferences(false, false);
                    try
                    {
                        Dictionary<string, string> eventValue = new Dictionary<string, string>();
                        eventValue.Add("af_quantity", reward.num.ToString());
                        AppsFlyer.trackRichEvent("af_get_energy_by_watch_video_ad", eventValue);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("AppsFlyer:trackRichEvent Error");
                    }

                    // A server log records one watched energy video, separate from the AppsFlyer
                    // event.
                    Dictionary<string, string> logParams = new Dictionary<string, string>();
                    logParams["type"] = "watch_video_energy";
                    logParams["amount"] = 1.ToString();
                    pitaya.pushLog(logParams);
                }
                else
                {
                    return;
                }
                // The reward is added in this callback once the ad was reported ready, before the
                // count and time are updated.
                rewardHelper.AddRewardByID(reward.id);

                view.ConfirmShowVedioAd();
                // The watch time is saved as a string that RefreshAdView later parses, and the
                // count goes up by one. For example, with config.times 3, the third watch brings
                // the count to 3 and disables the button. A second watch shows the next slot at
                // now plus config.interval seconds.
                var now =pitayaService.serverDate.AddSeconds( UnityEngine.Time.realtimeSinceStartup- pitayaService.gameTimeOfLastSynServer);
                var nextTime=now.AddSeconds(config.interval);
                user.lastVedioAdDateTime_2 = now.ToString();
                user.lastVedioAdTimes_2 += 1;

                saveUser.Dispatch(false);
                if (user.lastVedioAdTimes_2 >= config.times)
                {
                    view.SetVedioAdActive(false, now,now,true);
                }
                else
                {
                   
                    view.SetVedioAdActive(true, now, nextTime,false);
                }
            };
            commonConfirmContext.state = 1;
            managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);

        }



        void SaveAdDateTime()
        {
            OnVedioAdFinish();
        }


        void OnVedioAdFinish()
        {
            audioService.SetUserPreferences(user.hasMusic, user.hasSound);
        }

       /// <summary>
       /// Sets the video button from the stored last-watch time and count. With no stored time, the
       /// button is available now. On the same calendar day (compared as yyyyMMdd), it is disabled
       /// once the count reaches config.times, and otherwise becomes available at last watch plus
       /// config.interval. On a different day, an estimated now earlier than the last watch keeps
       /// it disabled; otherwise the count resets to 0 and is saved.
       /// </summary>
       void RefreshAdView()
        {
            var now = pitayaService.serverDate.AddSeconds(UnityEngine.Time.realtimeSinceStartup - pitayaService.gameTimeOfLastSynServer);
            var config = adConfigDic.GetAdConfig(AdType.AddEnergyType);
            if (string.IsNullOrEmpty(user.lastVedioAdDateTime_2))
            {
                view.SetVedioAdActive(true, now, now,false);

            }
            else
            {
                
                // If the stored string fails to parse, lastDateTime keeps this value, two days
                // before serverDate. That always falls on a different day than now, which is not
                // earlier, so the count resets.
                DateTime lastDateTime = pitayaService.serverDate.AddDays(-2);
                try
                {
                    lastDateTime = DateTime.Parse(user.lastVedioAdDateTime_2);
                }catch(Exception e)
                {

                }


                if (now.ToString("yyyyMMdd") == lastDateTime.ToString("yyyyMMdd"))
                {
                    if (user.lastVedioAdTimes_2 >= config.times)
                    {
                        view.SetVedioAdActive(false, now, now,true);
                    }
                    else
                    {
                        // Example: a last watch at 10:00:00 with interval 300 gives 10:05:00. At
                        // 10:03 the button shows with the 10:05 target; at 10:06 it shows as
                        // available now.
                        var nextDateTime = lastDateTime.AddSeconds(config.interval);
                        if(now>= nextDateTime)
                        {
                            view.SetVedioAdActive(true, now,now, false);
                        }
                        else
                        {
                            view.SetVedioAdActive(true, now, nextDateTime, false);
                        }
                      
                    }
                }
                else
                {

                    if (now < lastDateTime)
                    {
                        view.SetVedioAdActive(false, now, now,true);
                    }
                    else
                    {
                        user.lastVedioAdTimes_2 = 0;

                        saveUser.Dispatch(false);
                        view.SetVedioAdActive(true, now, now, false);

                    }


                    
                }
            }
        }
    }
}
