/*
 * The app bundle's version. The engine has one version string (Application.version, e.g. "1.1.3") and no
 * separate build number, so build reports the same string.
 */
using UnityEngine;

namespace Alsanor.DeviceInfo
{
    public static class Bundle
    {
        public static string version
        {
            get { return Application.version; }
        }

        public static string build
        {
            get { return Application.version; }
        }
    }
}
