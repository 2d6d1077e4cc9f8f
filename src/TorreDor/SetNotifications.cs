/*
 * Works out, from the user's notification flags, when lives or energy will be full again and when
 * inactivity reminders should fire. Execute picks one of three refill cases and then runs the
 * reminder series. Each helper fetches the localized action and body text and computes a target
 * time from Time.Now(). Body texts come through GetText, which prefixes each id with
 * "notification_loggedout_".
 */
using strange.extensions.command.impl;
using Alsanor.ThreadSafe;

namespace TorreDor
{
    public class SetNotifications : Command
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public IFacebookService facebook { get; set; }
        [Inject]
        public IActivityConfig activity { get; set; }

        [Inject]
        public IEnergy energy { get; set; }

        public override void Execute()
        {
            // Energy users are handled only while below maxEnergy; lives users get the full-lives
            // case when already at maxLives and the refill case otherwise.
            if (user.hasFullLivesNotification)
            {
                if (settings.useEnergySystem)
                {
                    if (user.energy < energy.maxEnergy)
                    {
                        SetEnergyRefilledNotification();
                    }
                }
                else if (user.lives == settings.maxLives)
                {
                    SetFullLivesNotification();
                }
                else
                {
                    SetRefilledLivesNotification();
                }
            }

            if (user.hasReminderNotifications)
            {
                SetReminderNotifications();
            }
        }

        private void SetEnergyRefilledNotification()
        {
            var action = localizationService.GetText("notification_action");
            var bodyText = GetText("energyrefilled");
            int currentTime = Alsanor.ThreadSafe.Time.EpochTime();

            int timeNow = user.nextEnergyAt - currentTime;
            // The next unit arrives in timeNow seconds, and each further step of
            // energyAutoRefillAmount takes one recharge interval (the activity interval when
            // energyRecharge is set). For example, max 5, energy 2, amount 1, interval 600 and
            // timeNow 120 give (5-2-1)/1*600+120 = 1320 seconds; integer division drops partial
            // steps.
            int totalSeconds = (((energy.maxEnergy - user.energy) - 1) / settings.energyAutoRefillAmount) *
                               (activity.energyRecharge
                                    ? settings.energyRechargeTimeSecondsAct
                                    : settings.energyRechargeTimeSeconds) + timeNow;
            var time = Alsanor.ThreadSafe.Time.Now();
            // One extra second puts the target just past the refill moment.
            time = time.AddSeconds(totalSeconds + 1);
        }

        private void SetFullLivesNotification()
        {
            var action = localizationService.GetText("notification_action");
            var bodyText = GetText("noliveslost");
            var time = Alsanor.ThreadSafe.Time.Now();
            // Lives are already full, so the target is simply one hour from now.
            time = time.AddHours(1);
        }

        private void SetRefilledLivesNotification()
        {
            var action = localizationService.GetText("notification_action");
            var bodyText = GetText("livesrefilled");
            int currentTime = Alsanor.ThreadSafe.Time.EpochTime();

            int timeNow = user.nextLiveAt - currentTime;
            // The next life comes in timeNow seconds, then one more per lifeUpdateInterval. For
            // example, max 5, lives 3, interval 1800 and timeNow 300 give (5-3-1)*1800+300 = 2100
            // seconds.
            int totalSeconds = (settings.maxLives - user.lives - 1) * settings.lifeUpdateInterval + timeNow;
            var time = Alsanor.ThreadSafe.Time.Now();
            time = time.AddSeconds(totalSeconds + 1);
        }

        private void SetReminderNotifications()
        {
            int[] days = {1, 3, 7, 14, 30, 60, 90, 120, 150, 180};
            foreach (var day in days)
            {
                var action = localizationService.GetText("notification_action");
                // Days above 30 reuse the 30-day text, so 60 through 180 all read "noactivity_30".
                var d = day > 30 ? 30 : day;
                string textid = "noactivity_" + d;

                var bodyText = GetText(textid);
                // Each reminder lands one hour short of the whole day count: day 1 gives 23 hours,
                // day 7 gives 167.
                int hours = day * 24 - 1;
                var time = Alsanor.ThreadSafe.Time.Now();
                time = time.AddHours(hours);
            }
        }

        private string GetText(string textId)
        {
            var key = "notification_loggedout_" + textId;
            return localizationService.GetText(key);
        }
    }
}
