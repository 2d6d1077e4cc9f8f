
/*
 * Async config service: loads bundle config and language, fetches configs, reports completion and
 * progress, and exposes two update flags, one read-only.
 */
namespace TorreDor
{
    public interface IConfigService : IAsyncService
    {
        bool updatePending { get; set; }
        bool enforceUpdate { get; }

        void LoadBundleConfig();
        void LoadLanguage();
        bool isCompleted();
        float getCurrentProgress();
        void FetchConfigs();
    }
}
