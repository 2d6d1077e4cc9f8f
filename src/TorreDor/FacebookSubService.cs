// ReSharper disable once CheckNamespace
namespace TorreDor
{
    /// <summary>
    /// Base for the Facebook sub-services; each shares one FacebookService and polls from Update
    /// with the caller's current time.
    /// </summary>
    public abstract class FacebookSubService
    {
        protected readonly FacebookService _facebookService;

        protected FacebookSubService(FacebookService facebookService)
        {
            _facebookService = facebookService;
        }

        public abstract  void Update(float currentTime);

    }
}
