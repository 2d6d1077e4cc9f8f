/*
 * The operating system name and version sent with tracking and support requests
 * (SystemInfo.operatingSystem).
 */
namespace Alsanor.Tracking.Parameters
{
    public static class OperatingSystem
    {
        public static string version
        {
            get { return UnityEngine.SystemInfo.operatingSystem; }
        }
    }
}
