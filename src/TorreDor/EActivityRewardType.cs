/*
 * Activity reward kinds: normal or serial.
 */
namespace TorreDor
{
    public enum EActivityRewardType
    {
        Normal = 0,
        Serial = 1,
    }
}
