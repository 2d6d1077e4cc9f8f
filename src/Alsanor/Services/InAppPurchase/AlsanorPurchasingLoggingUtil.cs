using UnityEngine;

namespace Alsanor.Services.InAppPurchase
{
    public static class AlsanorPurchasingLoggingUtil
	{
        private static bool __verboseLogging = false;

        /// <summary>
        /// Turns on or off the verbose logging.
        /// </summary>
        /// <remarks>
        /// if the value of the option has changed, the logging system is updated accordingly.
        /// </remarks>
        /// <value><c>true</c> if verbose; otherwise, <c>false</c>.</value>
        public static bool VerboseLogging
        {
            get { return AlsanorPurchasingLoggingUtil.__verboseLogging; }
            set
            {
                SetVerboseLogging(value);
                AlsanorPurchasingLoggingUtil.__verboseLogging = value;
            }
        }
           
        static void SetVerboseLogging(bool verbose)
        {
            if (AlsanorPurchasingLoggingUtil.__verboseLogging != verbose) {
                SetAndroidVerboseLogging(verbose);
            }
        }

        static void SetAndroidVerboseLogging(bool value)
        {
            using (AndroidJavaClass abi = new AndroidJavaClass("com.alsanor.androidstore.utils.IabHelper"))
            {
                abi.SetStatic<bool>("ForceInfoLog", value);
            }
        }
	}
}
