/*
 * Keys of the activity config's popup conditions. ClearLevelMaxId is the upper end of the cleared
 * level range whose lower end is "clear_level_id_range_min".
 */
namespace TorreDor
{
    public static class AFEventValueKey
    {
        public const string ClearLevelMaxId = "clear_level_id_range_max";
    }
}
