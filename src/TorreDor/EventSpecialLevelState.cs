/*
 * Whether an event's special level is not yet challenged or already challenged.
 */
namespace TorreDor
{
    public enum EventSpecialLevelState
    {
        NOT_CHALLENGE = 0,
        HAS_CHALLENGED = 1,
    }
}
