/*
 * Collects device and app details for analytics from Unity's SystemInfo, Screen, Application and
 * PlayerPrefs, and substitutes fixed fallback strings when a value is empty. It also checks event
 * attribute dictionaries and makes random strings. On Android, memory size, country code and a
 * fallback device id come from static methods of a native Java class reached through
 * AndroidJavaClass, with the current activity passed where the native side needs it. GetDeviceID
 * stores whatever id it settles on under one PlayerPrefs key, so later calls return the same
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace EvleRix.Data
{
    public class PitayaDataUtils
    {
        /// <summary>
        /// Accepts at most keyValueMaxCount entries: with a limit of 3, a 3-entry dictionary passes
        /// and a 4-entry one throws. A null dictionary throws with the same message.
        /// </summary>
        public static void CheckDicValueIsNumOrStr(Dictionary<string, object> needCheckDic, int keyValueMaxCount)
        {
            if (needCheckDic == null || needCheckDic.Count > keyValueMaxCount)
            {
                throw new Exception(string.Format("json contain keyvalue count must less than {0}", keyValueMaxCount));
            }

            foreach (KeyValuePair<string, object> pair in needCheckDic)
            {
                // Only boxed int, float, long or string values pass; a double, bool or null value
                // throws, since every is check is false for null.
                if (!((pair.Value is int) || (pair.Value is float) || (pair.Value is long) || pair.Value is string))
                    throw new Exception("assist dic value must int or float or long or string");
            }
        }

        /// <summary>
        /// A GUID string is 36 characters long, so strLength 8 yields its first 8 hex digits and
        /// any strLength of 36 or more yields the whole GUID; a negative length makes Substring
        /// throw.
        /// </summary>
        public static string GenerateCheckCodeStr(int strLength)
        {
            System.Guid id = System.Guid.NewGuid();
            System.Random random = new System.Random();
            string test = id.ToString();
            int randomLength = strLength;
            if (test.Length > randomLength)
            {
                return test.Substring(0, randomLength);
            }
            return test;
        }


        /// <summary>
        /// Lookup order is the stored id, then Unity's device identifier unless it is empty, "NaN"
        /// or "n/a", then on Android the native combined id, and finally a random id.
        /// </summary>
        public static string GetDeviceID()
        {
            string deviceID = PlayerPrefs.GetString("StaticDeviceID");
            if (string.IsNullOrEmpty(deviceID))
            {
                if (SystemInfo.deviceUniqueIdentifier != "NaN" && !string.IsNullOrEmpty(SystemInfo.deviceUniqueIdentifier) && SystemInfo.deviceUniqueIdentifier != "n/a")
                {
                    deviceID = SystemInfo.deviceUniqueIdentifier;
                }
                else
                {
                    deviceID = Application.platform == RuntimePlatform.Android ? GetCombineDeviceID() : null;
                    if (string.IsNullOrEmpty(deviceID))
                    {
                        deviceID = GenerateRandomDeviceID();
                    }
                }
            }

            // Writes back on every call, even when the id was already stored, so the first value
            // found stays fixed from then on.
            PlayerPrefs.SetString("StaticDeviceID", deviceID);
            PlayerPrefs.Save();
            return deviceID;
        }

        public static string GetDeviceModel()
        {
            if (!string.IsNullOrEmpty(SystemInfo.deviceModel))
            {
                return SystemInfo.deviceModel;
            }
            // The other getters here use the same "unknow" fallback spelling.
            return "unknow";
        }

        public static string GetOpreatingSystem()
        {
            if (!string.IsNullOrEmpty(SystemInfo.operatingSystem))
            {
                return SystemInfo.operatingSystem;
            }
            return "unknow";
        }

        public static string GetResolution()
        {
            // A 1920 by 1080 screen gives "1920x1080"; the value is the screen size at the moment
            // of the call.
            return string.Format("{0}x{1}", Screen.width, Screen.height);
        }

        public static string GetMemorySize()
        {
            // Every platform other than Android, the editor included, takes the graphics memory
            // path.
            if (Application.platform != RuntimePlatform.Android)
            {
                return GetPCMemorySize();
            }
            return GetAndroidMemorySize();
        }

        public static string GetVersion()
        {
            if (!string.IsNullOrEmpty(Application.version))
            {
                return Application.version;
            }
            return "1.0.0";
        }

        public static string GetCpuName()
        {
            if (!string.IsNullOrEmpty(SystemInfo.processorType))
            {
                return SystemInfo.processorType;
            }
            return "unknow";
        }

        /// <summary>
        /// Platforms other than Android always report "unknow"; on Android a null or empty native
        /// result falls back to the same string.
        /// </summary>
        public static string GetCountryCode()
        {

            string countryCode = "unknow";
            countryCode = Application.platform == RuntimePlatform.Android ? GetAndroidCountryCode() : GetPcCountryCode();
            if (!string.IsNullOrEmpty(countryCode))
            {
                return countryCode;
            }
            return "unknow";
        }

        private static string GetPcCountryCode()
        {
            return "unknow";
        }

        /// <summary>
        /// Uses the graphics memory figure rather than system RAM, with integer division and a "GB"
        /// suffix.
        /// </summary>
        private static string GetPCMemorySize()
        {
            return string.Format("{0}GB", SystemInfo.graphicsMemorySize / 100);
        }

        /// <summary>
        /// Builds an id from the current Unix time in seconds followed by a prefix of random length
        /// taken from a GUID, keeping the result under 64 characters.
        /// </summary>
        private static string GenerateRandomDeviceID()
        {
            string deviceID = null;
            string guidID = Guid.NewGuid().ToString();
            TimeSpan spanTime = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // TotalSeconds is a double, so the text includes a fractional part and follows the
            // current culture's number format.
            string timeStamp = spanTime.TotalSeconds.ToString();
            // With a 16-character timestamp the prefix length is drawn from 0 to 47, then capped
            // at 36 by the next line, so the id ends up 16 to 52 characters long.
            int timeGuidLength = new System.Random().Next(0, 64 - timeStamp.Length);
            int guidSubIndex = timeGuidLength <= guidID.Length ? timeGuidLength : guidID.Length;
            if (timeStamp.Length >= 64)
            {
                deviceID = timeStamp;
            }
            else
            {
                deviceID = string.Format("{0}{1}", timeStamp, guidID.Substring(0, guidSubIndex));
            }
            return deviceID;
        }

        private static string GetAndroidMemorySize()
        {
            using (var deviceInfo = new AndroidJavaClass("com.evlerix.deviceinfo.Device"))
            {
                var memorySize = deviceInfo.CallStatic<long>("GetMemorySize");
                // A native value of 6,000,000,000 becomes about 5722.05 after the two divisions by
                // 1024, about 5.72 after dividing by 1000, and rounds up to "6GB".
                return string.Format("{0}GB", Mathf.CeilToInt(memorySize / 1024f / 1024f / 1000f));
            }
        }

        private static string GetAndroidCountryCode()
        {
            // Each Java reference sits in a using block, so it is disposed right after the call;
            // the current activity comes from UnityPlayer and is handed to the native method.
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var deviceInfo = new AndroidJavaClass("com.evlerix.deviceinfo.Device"))
            {
                return deviceInfo.CallStatic<string>("GetCountryCode",activity);
            }
        }

        /// <summary>
        /// Only GetDeviceID calls this, on Android, when Unity's identifier is unusable; a null or
        /// empty return makes GetDeviceID fall back to a random id.
        /// </summary>
        private static string GetCombineDeviceID()
        {
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var deviceInfo = new AndroidJavaClass("com.evlerix.deviceinfo.Device"))
            {
                return deviceInfo.CallStatic<string>("GetCombineDeviceId", activity);
            }
        }
    }
}
