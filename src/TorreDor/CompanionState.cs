/*
 * Companion lifecycle: none, charging, ready, activated and running.
 */
namespace TorreDor
{
    public enum CompanionState
    {
        None = 0,
        Charging = 1,
        Ready = 2,
        Activated = 3,
        Running = 4,
        Waiting = 5,
        FullyCharged = 6,
    }
}
