/*
 * The device model sent with tracking and support requests (SystemInfo.deviceModel).
 */
namespace Alsanor.Tracking.Parameters
{
    public static class DeviceType
    {
        public static string type
        {
            get { return UnityEngine.SystemInfo.deviceModel; }
        }
    }
}
