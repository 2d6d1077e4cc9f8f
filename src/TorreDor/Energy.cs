/*
 * Exposes the current energy package and a maximum energy that depends on the Facebook login state
 * plus the user's extra heart limit.
 */
using TorreDor;

namespace TorreDor
{
    public class Energy : IEnergy
    {
        public EnergyPackage currentPackage { get; set; }

        [Inject]
        public IFacebookService facebookService { get; set; }
        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IUser user { get; set; }

        /// <summary>
        /// Only the Facebook service and settings are null-checked. When not logged in, the result
        /// is settings.maxEnergy + user.add_heart_limit; when logged in, it is maxEnergyFacebook +
        /// add_heart_limit. With both services absent it returns 0.
        /// </summary>
        public int maxEnergy
        {
            get
            {
                if ((facebookService != null) && (settings != null))
                {
                    if (facebookService.state != FacebookState.LoggedIn)
                    {
                        return settings.maxEnergy + user.add_heart_limit;
                    }
                    return settings.maxEnergyFacebook + user.add_heart_limit;
                }
                return 0;
            }
        }
    }
}
