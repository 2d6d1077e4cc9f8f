/*
 * UI flow event names used by the event world map. They are bare names: the sender puts "!" (and
 * its screen id, if any) in front to make the "caller!Event" id that HandleManagedViewEvent reads.
 */
namespace TorreDor
{
    public static class ViewEvent
    {
        public const string StartLevel = "StartLevel";
        public const string StartEventLevel = "StartEventLevel";
        public const string ShowCommonView = "ShowCommonView";
        public const string ShowSpecialLevel = "ShowSpecialLevel";
        public const string ShowSerialLevel = "ShowSerialLevel";
        public const string ShowEventSpecialVictory = "ShowEventSpecialVictory";
    }
}
