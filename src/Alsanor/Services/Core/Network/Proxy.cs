/*
 * Makes every HttpWebRequest go through the system's proxy settings (the http_proxy / https_proxy
 * / no_proxy variables on this platform), or straight to the server when there are none.
 */
using System.Net;

namespace Alsanor.Services.Core.Network
{
    public static class Proxy
    {
        public static void SetGlobalDefaultProxy()
        {
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
        }
    }
}
