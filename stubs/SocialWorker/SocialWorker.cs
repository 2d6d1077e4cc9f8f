// Stands in for the SocialWorker native-share plugin (SWorker.SocialWorker): a share writes what would be posted to the
// log and reports Success through its callback.
using System;
using UnityEngine;

namespace SWorker
{
    public static class SocialWorker
    {
        public static void PostFacebook(string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            Post("Facebook", message, imagePath, onResult);
        }

        public static void PostInstagram(string imagePath, Action<SocialWorkerResult> onResult)
        {
            Post("Instagram", "", imagePath, onResult);
        }

        public static void PostLine(string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            Post("LINE", message, imagePath, onResult);
        }

        static void Post(string network, string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            Debug.Log("SocialWorker: share to " + network + ": " + message + " [" + imagePath + "]");
            if (onResult != null)
            {
                onResult(SocialWorkerResult.Success);
            }
        }
    }
}
