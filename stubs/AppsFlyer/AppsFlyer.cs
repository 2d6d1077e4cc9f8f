// Stands in for the AppsFlyer Unity SDK (AppsFlyerSDK.AppsFlyer): analytics events are written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
            Debug.Log("AppsFlyer event " + eventName + " {" + values + "}");
        }
    }
}
