/*
 * Loads the saved user from disk into the injected user model at startup. It then adjusts lives or
 * energy for time spent since the last match and hands the user and the save signal to the pitaya
 * service. A load that throws sets PitayaUtils.DataError, and a missing save gives a user with 0
 * lives and 5 energy. The refill helpers run only after a successful UpdateLocal, and each one
 * clears lastMatchAt when done.
 */
using System.Linq;
using strange.extensions.command.impl;
using Alsanor.Foundation.Json;
using Alsanor.ThreadSafe;
using Alsanor.Services;
using Pitaya.Services;

namespace TorreDor {
    public class InitUser : Command {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IUserDataService userDataService { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IPricing pricing{ get; set; }

        [Inject]
        public SubtractLifeSignal subtractLife { get; set; }

        [Inject]
        public IEnergy energy { get; set; }

        [Inject]
        public Pitaya.Services.IPitayaService pitaya{ get; set; }

        [Inject]
        public IActivityConfig activity{ get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        public override void Execute()
        {
            // Injects the shared model instance first, so its dependencies are in place before
            // uIState.serialLevel.Init runs below.
            injectionBinder.injector.Inject(ModelInstance.Instance);
            JSONNode savedData = null;
            try
            {
                savedData = userDataService.LoadFromDisk();
            }
            catch (System.Exception e)
            {
                Log.Error("INIT USER : Load from disk failed", e.Message);
                SBS.ClearRequestCache();
                //标记本地存档解析异常
                PitayaUtils.DataError = true;
            }

            // The catch above already clears the cache, so this covers a load that returned null
            // without throwing while the flag is unset.
            if (savedData == null && !PitayaUtils.DataError)
            {
                SBS.ClearRequestCache();
            }

            if (savedData != null)
            {
                try
                {
                    user.UpdateLocal(savedData);
                    ModelInstance.Instance.uIState.serialLevel.Init();

                    if (settings.useEnergySystem)
                    {
                        CheckRefilledEnergy();
                    }
                    else
                    {
                        CheckRefilledLives();
                    }
                }
                catch (System.Exception)
                {
                    // A throw here is only logged with the raw save. The user keeps whatever state
                    // was applied before the throw, and the 0-lives/5-energy defaults are not
                    // used.
                    Log.Error("INIT USER : Local user data corrupted", "savedData = " + JSON.Serialize(savedData));
                }
            }
            else
            {
                user.lives = 0;
                user.energy = 5;
            }

            // Both flags are true once this command ends, whatever value was loaded.
            if (!user.hasReceivedInitialCurrency)
            {
                user.hasReceivedInitialCurrency = true;
            }

            if (!user.hasReceivedInitialExtraEnergy)
            {
                user.hasReceivedInitialExtraEnergy = true;
            }
            
            //安卓账号体系接入
            pitaya.InitUserDataContext(user, saveUser);
        }

        /// <summary>
        /// Dispatches subtractLife with lastMatchAt and saves when the time all missing lives would
        /// be back is still in the future. Example: max 5, lives 3, nextLiveAt 1000 and interval
        /// 1800 give 1000 + 2 × 1800 = 4600, which is later than an epoch time of 4000, so it
        /// fires. With no missing lives, lastMatchAt plus one interval is used instead.
        /// </summary>
        private void CheckRefilledLives()
        {
            if (user.lastMatchAt > 0 && user.lives > 0)
            {
                int livesMissing = settings.maxLives - user.lives;
                int livesUpgradeEpochTime;

                if (livesMissing == 0)
                {
                    livesUpgradeEpochTime = user.lastMatchAt + settings.lifeUpdateInterval;
                }
                else
                {
                    livesUpgradeEpochTime = user.nextLiveAt + livesMissing * settings.lifeUpdateInterval;
                }

                if (livesUpgradeEpochTime > Time.EpochTime())
                {
                    subtractLife.Dispatch(user.lastMatchAt);
                    userDataService.WriteToDisk(user.ExportLocal());
                }
            }

            user.lastMatchAt = 0;
        }

        /// <summary>
        /// Same rule as CheckRefilledLives, applied to energy, and it also starts from nextLiveAt.
        /// It takes one energy directly and uses the activity recharge time when energyRecharge is
        /// on.
        /// </summary>
        private void CheckRefilledEnergy()
        {
            if (user.lastMatchAt > 0 && user.energy > 0)
            {
                int energyMissing = energy.maxEnergy - user.energy;
                int energyUpgradeEpochTime;

                //Add activity time
                int cdTime = activity.energyRecharge ? settings.energyRechargeTimeSecondsAct : settings.energyRechargeTimeSeconds;
                if (energyMissing == 0)
                {
                    energyUpgradeEpochTime = user.lastMatchAt + cdTime;
                }
                else
                {
                    energyUpgradeEpochTime = user.nextLiveAt + energyMissing * cdTime;
                }

                if (energyUpgradeEpochTime > Time.EpochTime())
                {
                    user.energy -= 1;
                    userDataService.WriteToDisk(user.ExportLocal());
                }
            }

            user.lastMatchAt = 0;
        }
    }
}
