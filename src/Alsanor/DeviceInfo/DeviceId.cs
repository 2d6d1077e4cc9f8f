/*
 * The device's unique id, as the engine reports it (SystemInfo.deviceUniqueIdentifier).
 */
using UnityEngine;

namespace Alsanor.DeviceInfo
{
    public static class DeviceId
    {
        public static string uniqueIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
