/*
 * One queued web request: where it goes, the HTTP verb, the body and headers, and the caller's
 * UserData that comes back with the agent in the success and fail callbacks. The agent that runs
 * it sets IsDone once the request has finished for good (success, rejection or retries used up).
 */
using System.Collections.Generic;

namespace EvleRix.Data
{
    public class UnityWebRequestTask : ITask
    {
        private string m_URL;
        private string m_RequestType;
        private byte[] m_PostData;
        private Dictionary<string, string> m_Header;
        private object m_UserData;
        private bool m_IsDone;

        public UnityWebRequestTask(string url, string requestType, byte[] postData, Dictionary<string, string> header, object userData)
        {
            m_URL = url;
            m_RequestType = requestType;
            m_PostData = postData;
            m_Header = header;
            m_UserData = userData;
            m_IsDone = false;
        }

        public string URL { get { return m_URL; } }
        public string RequestType { get { return m_RequestType; } }
        public byte[] PostData { get { return m_PostData; } }
        public Dictionary<string, string> Header { get { return m_Header; } }
        public object UserData { get { return m_UserData; } }
        public bool IsDone { get { return m_IsDone; } set { m_IsDone = value; } }
    }
}
