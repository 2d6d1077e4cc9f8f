/*
 * Groups one activity id, stored as a decimal string, with its level ranges as string pairs; the
 * HUD mediator matches ids by that string.
 */
using System.Collections.Generic;


namespace TorreDor {
    public class EventLevelRangesItem {
        public string activityId;
        public List<StringPair> ranges = new List<StringPair>();

        public EventLevelRangesItem() { }
        public EventLevelRangesItem(int id) {
            activityId = id.ToString();
        }
    }
}
