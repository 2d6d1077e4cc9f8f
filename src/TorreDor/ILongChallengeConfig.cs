/*
 * Contract for the long challenge configs, looked up by activity and long challenge id.
 */
namespace TorreDor
{
    public interface ILongChallengeConfig : IUpdateable
    {
        LongChallengeConfig.LongChallengeInfo GetChallengeInfo(int activityID, int longchallengeID);
    }
}
