/*
 * Server activity type numbers as IActivity.type carries them (the ints of ActivityType).
 */
namespace TorreDor
{
    public static class ActivityId
    {
        public const int FreeBuff = (int)ActivityType.FreeBuff;
    }
}
