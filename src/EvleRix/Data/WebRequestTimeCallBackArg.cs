/*
 * UserData of a server-time request. WebRequestManager tells the two request kinds apart by type:
 * anything that is not a WebRequestCallBackArg is handled as a time response.
 */
namespace EvleRix.Data
{
    public class WebRequestTimeCallBackArg
    {
        public string m_URL;

        public WebRequestTimeCallBackArg(string url)
        {
            m_URL = url;
        }
    }
}
