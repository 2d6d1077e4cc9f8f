/*
 * Defines the tag strings that name each kind of analytics event, and TagData, which pairs a tag
 * with its event object.
 */
namespace EvleRix.Data
{
    /// <summary>
    /// SendDataManager keys its per-tag caps on these values, and SendDataCache uses them to choose
    /// the type when it rebuilds stored events, so after a rename, events stored under the old
    /// string are dropped on load.
    /// </summary>
    public class Tag
    {
        public const string CHARGE_TAG = "charge";
        public const string DEVICE_TAG = "device";
        public const string LEVEL_TAG = "level";
        public const string LOGIN_TAG = "login";
        public const string STARTUP_TAG = "startup";
        public const string TICK_TAG = "tick";
        public const string TOKEN_TAG = "token";
        public const string CUSTOM_EVENT_TAG = "event";
        public const string MARKET_TAG = "market";
        public const string MISSION_TAG = "mission";
        public const string PROCESS_TAG = "process";
    }

    public class TagData
    {
        public string tag;
        public object log;
        public TagData(string tag, object log)
        {
            this.tag = tag;
            this.log = log;
        }

        public TagData()
        {
        }
    }
}
