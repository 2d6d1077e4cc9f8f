/*
 * Exposes the current coin package and a maximum coin count. The maximum is read from the injected
 * settings only when both injected services are present, and is 0 otherwise.
 */
using TorreDor;

namespace TorreDor
{
    public class Coin : ICoin
    {
        public CoinPackage currentPackage { get; set; }

        [Inject]
        public IFacebookService facebookService { get; set; }
        [Inject]
        public ISettings settings { get; set; }

        /// <summary>
        /// The Facebook service is only null-checked here; its login state does not change the
        /// result.
        /// </summary>
        public int maxCoin
        {
            get
            {
                if ((facebookService != null) && (settings != null))
                {
                    return settings.maxCoin;
                }
                return 0;
            }
        }
    }
}
