/*
 * Runs once per frame: it advances the shared time ticker and refills the player's lives and
 * energy. Each check compares Time.EpochTime with the user's next-refill timestamp, grants the
 * whole intervals that have passed up to the maximum, schedules the next refill and dispatches a
 * save.
 */
using System;
using Pitaya.Services;
using Alsanor.ThreadSafe;
using Alsanor.Utils;

namespace TorreDor
{
    public class AppFrameUpdate : IAppFrameUpdate
    {
        public ITimeTicker timeTicker { get; set; }
        public ISettings settings { get; set; }
        public IEnergy energy { get; set; }
        public IUser user { get; set; }
        public IActivityConfig activity { get; set; }
        public SaveUserSignal saveUser { get; set; }

        void CheckToAddEnergy()
        {
            var time = Time.EpochTime();
            var maxEnergy = energy.maxEnergy;
            // The activity config can switch energy to a separate recharge interval while its
            // energyRecharge flag is set.
            var rechargeInterval = activity.energyRecharge ?
                settings.energyRechargeTimeSecondsAct : settings.energyRechargeTimeSeconds;

            if (user.energy < maxEnergy && user.nextEnergyAt <= time)
            {
                // Since nextEnergyAt is at most now, diff is at least one interval, so every pass
                // grants at least one refill. Example with whole seconds: interval 300,
                // nextEnergyAt 1000 and now 1250 give diff 550, one refill, and remain 300 - 250 =
                // 50. The next refill is then at 1300, so partial progress is kept.
                var diff = time - (user.nextEnergyAt - rechargeInterval);
                var numUpdates = diff / rechargeInterval;

                user.energy = Math.Min(maxEnergy, user.energy + numUpdates * settings.energyAutoRefillAmount);
                var remain = rechargeInterval - (time - (user.nextEnergyAt - rechargeInterval)) % rechargeInterval;

                if (remain < 0 || remain > rechargeInterval)
                    remain = rechargeInterval;

                user.nextEnergyAt = time + remain;
                saveUser.Dispatch(true);
            }
        }

        void CheckToAddLife()
        {
            var time = Time.EpochTime();
            if (user.lives < settings.maxLives && user.nextLiveAt <= time)
            {
                var diff = time - (user.nextLiveAt - settings.lifeUpdateInterval);
                var numUpdates = diff / settings.lifeUpdateInterval;

                user.lives = Math.Min(settings.maxLives, user.lives + numUpdates);
                // As with energy, partial progress is kept; at full lives the next one is a full interval away.
                user.nextLiveAt = user.lives >= settings.maxLives ? time + settings.lifeUpdateInterval : user.nextLiveAt + numUpdates * settings.lifeUpdateInterval;
                saveUser.Dispatch(true);
            }
        }

        public void OnFrameUpdate(float deltaTime)
        {
            timeTicker.Update(deltaTime);

            // Lives only refill when the energy system is off, while energy is checked every
            // frame.
            if (!settings.useEnergySystem)
                CheckToAddLife();

            CheckToAddEnergy();
        }
    }
}
