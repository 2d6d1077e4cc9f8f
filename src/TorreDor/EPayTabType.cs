/*
 * Tabs of the pay screen: daily mission, single charge, total charge, total cost and total
 * collect.
 */
namespace TorreDor
{
    public enum EPayTabType
    {
        DailyMission = 0,
        PaySingle = 1,
        PayTotal = 2,
        CostTotal = 3,
        TotalCollect = 4,
    }
}
