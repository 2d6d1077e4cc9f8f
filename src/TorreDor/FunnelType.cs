/*
 * Tracking funnel step ids of the loading screen, the same numbers as TrackingFunnelId's
 * start_loading_ui and end_loading.
 */
namespace TorreDor
{
    public enum FunnelType
    {
        LoadingUIShow = 3,
        LoadingUIEnd = 4
    }
}
