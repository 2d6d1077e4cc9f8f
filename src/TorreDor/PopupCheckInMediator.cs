/*
 * Mediates the daily check-in popup. On show it fills the day frames from the login configuration
 * and the stored check-in count, and adds the daily-login activity's dates. If a check-in is due
 * today it asks the server; otherwise the close button shows at once. A reply with status 200
 * grants the day's reward, counts the day, saves and marks the frame, and any reply then enables
 * closing. Closing hands on to the first pending login popup.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Pitaya.Services;

namespace TorreDor
{
    public class PopupCheckInMediator : ManagedMediator<IPopupCheckInView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public ILoginActivityConfigList loginActivityConfigList { get; set; }
        [Inject] public IRewardDic rewardDic { get; set; }
        [Inject] public IRewardHelper rewardHelper { get; set; }
        [Inject] public IActivityConfig activityConfig { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            view.SetAwardConfig(loginActivityConfigList.LoginActivityConfigs, rewardDic, user.checkInCount);
            // Activity 9 is the daily check-in; its dates go with the backend call.
            IActivity activity = activityConfig.GetActivity((int)ActivityType.DailyLogin);
            List<string> args = new List<string>();
            // Without an activity the dates stay unset and an empty argument list is passed to
            // checkIn.
            if (activity != null)
            {
                view.SetTimeLimit(activity.start_time, activity.over_time);
                args.Add(activity.start_time.ToString("yyyyMMdd"));
                args.Add(activity.over_time.ToString("yyyyMMdd"));
            }
            base.OnShow();
            if (user.hasCheckInDay)
            {
                // The view hid the close button in SetAwardConfig, and it stays hidden until
                // CheckInCallback runs.
                pitaya.checkIn(CheckInCallback, true, args);
            }
            else
            {
                view.SetCloseEnable();
            }
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        void CheckInCallback(string json)
        {
            try
            {
                if (JSON.Deserialize(json).GetInt("status", 0) == 200)
                {
                    IList<ILoginConfig> configs = loginActivityConfigList.LoginActivityConfigs;
                    // A count at or past the number of configured days adds no reward but is still
                    // incremented: with 7 days configured, a count of 7 gives nothing and becomes
                    // 8.
                    if (user.checkInCount < configs.Count)
                    {
                        rewardHelper.AddRewardByID(configs[user.checkInCount].reward_id);
                    }
                    user.checkInCount++;
                    user.hasCheckInDay = false;
                    saveUser.Dispatch(true);
                    view.SetCurrentClear(user.checkInCount);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to check in: " + json + " " + ex.Message);
            }
            // Runs after a success, a non-200 status or a parse failure alike, so the popup can be
            // closed in each of these cases.
            view.SetCloseEnable();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Close");
            user.popupCheckInContinue = false;
            // Only the first match is requested, in this order: continuous-login bonus, then
            // welcome-back, then newbie activity.
            if (user.isFirstContinousLogin)
            {
                managedViewEvent.Dispatch("!ShowContinousLoginBonus");
            }
            else if (user.shouldShowCallBack)
            {
                managedViewEvent.Dispatch("!ShowPopupCallBackOldPlayer");
            }
            else if (user.shouldShowNewBieActivity)
            {
                managedViewEvent.Dispatch("!ShowNewBieActivity");
            }
        }
    }
}
