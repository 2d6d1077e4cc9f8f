// Stands in for the Tapjoy Unity SDK (TapjoyUnity.Tapjoy, TapjoyUnity.TJPlacement): there is no Tapjoy service, so it
// never connects; calls made anyway are written to the log. A placement is ready once its content is asked for, shows
// nothing and is dismissed at once through OnContentDismiss.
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

    public class TJPlacement
    {
        public delegate void OnContentDismissHandler(TJPlacement placement);

        public static event OnContentDismissHandler OnContentDismiss;

        readonly string name;
        bool ready;

        TJPlacement(string name)
        {
            this.name = name;
        }

        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement(placementName);
        }

        public void RequestContent()
        {
            ready = true;
        }

        public bool IsContentReady()
        {
            return ready;
        }

        public void ShowContent()
        {
            Debug.Log("TJPlacement.ShowContent " + name);
            ready = false;
            if (OnContentDismiss != null)
            {
                OnContentDismiss(this);
            }
        }
    }
}
