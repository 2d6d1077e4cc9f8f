// Stands in for the Tapjoy Unity SDK (TapjoyUnity.Tapjoy): there is no Tapjoy service, so it never connects; calls
// made anyway are written to the log.
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static bool IsConnected
        {
            get { return false; }
        }

        public static void SetUserLevel(int userLevel)
        {
            Debug.Log("Tapjoy.SetUserLevel " + userLevel);
        }

        public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null)
        {
            Debug.Log("Tapjoy.TrackPurchase " + productId + " " + productPrice + " " + currencyCode);
        }
    }
}
