/*
 * Contract for one day of the login (check-in) activity: its id and the reward (IRewardDic id)
 * that day gives.
 */
namespace TorreDor
{
    public interface ILoginConfig : IUpdateable
    {
        int id { get; set; }
        int reward_id { get; set; }
    }
}
