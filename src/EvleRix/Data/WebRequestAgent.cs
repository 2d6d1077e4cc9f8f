/*
 * Drives one UnityWebRequest through a polled state machine. Start stores the task and sends it,
 * and Update, called every frame since the retry wait adds up Time.deltaTime, checks for
 * completion, waits out a retry interval and resends. A finished response is parsed as JSON and
 * its "code" field decides the outcome: 200, 201 or 202 succeed, 205 fails without retry, and any
 * other code, or a network or HTTP error, goes through the retry count. Success and failure both
 * invoke the matching callback under a lock on the agent, mark the task done and set the status to
 * Finish.
 */
using LitJson;
using EvleRix.Data;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace EvleRix.Data
{
    public class WebRequestAgent : ITaskAgent<UnityWebRequestTask>
    {
        /// <summary>
        /// With a retry count of 2, a request that keeps failing is sent 4 times in all before Fail
        /// runs, since RetryOrFail fails only once the current count exceeds this value.
        /// </summary>
        private int m_RetryCount;
        private int m_CurrntRetryCount;
        private UnityWebRequest m_Request;
        /// <summary>
        /// Time waited so far in the Retry state, compared against m_TimeInterval in the units of
        /// Time.deltaTime.
        /// </summary>
        private float m_WaitTime;
        private float m_TimeInterval;
        private WebRequestStatus m_Status;
        private Action<ITaskAgent<UnityWebRequestTask>> m_SuccessCallBack;
        private Action<ITaskAgent<UnityWebRequestTask>> m_FailCallBack;
        private UnityWebRequestTask m_Task;
        public UnityWebRequestTask Task { get { return m_Task; } }
        public Action<ITaskAgent<UnityWebRequestTask>> SuccessCallBack { get { return m_SuccessCallBack; } set { m_SuccessCallBack = value; } }
        public Action<ITaskAgent<UnityWebRequestTask>> FailCallBack { get { return m_FailCallBack; } set { m_FailCallBack = value; } }
        public WebRequestStatus Status { get { return m_Status; } }
        public UnityWebRequest Request { get { return m_Request; } }
        public WebRequestAgent(int retryCount, float waitTimeInterval, Action<ITaskAgent<UnityWebRequestTask>> successCallBack, Action<ITaskAgent<UnityWebRequestTask>> failCallBack)
        {
            m_RetryCount = retryCount;
            m_WaitTime = 0;
            m_TimeInterval = waitTimeInterval;
            m_CurrntRetryCount = 0;
            m_Status = WebRequestStatus.Start;
            m_SuccessCallBack = successCallBack;
            m_FailCallBack = failCallBack;
        }
        /// <summary>
        /// 如果正在重试返回真
        /// </summary>
        /// <returns></returns>
        private bool Retrying()
        {
            if (m_Status == WebRequestStatus.Retry)
            {
                // The wait must strictly exceed the interval. On the frame that crosses it the
                // request is resent and true is still returned, so the new request is first
                // checked on the next Update.
                if (m_WaitTime > m_TimeInterval)
                {
                    m_Status = WebRequestStatus.Start;
                    m_WaitTime = 0;
                    SendRequest();
                }
                else
                {
                    m_WaitTime += UnityEngine.Time.deltaTime;
                }
                return true;
            }
            return false;
        }

        private void SendRequest()
        {
            m_Status = WebRequestStatus.Start;
            // Each attempt builds a new request from the task; the previous one has already been
            // disposed.
            m_Request = new UnityWebRequest(m_Task.URL,m_Task.RequestType);
            m_Request.uploadHandler = new UploadHandlerRaw(m_Task.PostData);
            m_Request.downloadHandler = new DownloadHandlerBuffer();
            if (m_Task.Header != null)
            {
                foreach (KeyValuePair<string, string> pair in m_Task.Header)
                {
                    m_Request.SetRequestHeader(pair.Key, pair.Value);
                }
            }
            m_Request.SendWebRequest();
        }

        public void Update()
        {
            try
            {
                // Retrying() is checked first because m_Request is disposed and set to null during
                // a retry wait, and the short-circuit keeps isDone from being read. After Finish
                // m_Request is null as well, so Update must not run again until Start sends a new
                // request.
                if (!Retrying() && m_Request.isDone)
                {
                    if (!(m_Request.isNetworkError || m_Request.isHttpError))
                    {
                        OnRequestDone();
                    }
                    else
                    {
                        OnRequestNetError();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception aborts and releases the current request before it is rethrown to
                // the caller.
                Dispose();
                throw ex;
            }
        }

        public void Dispose()
        {
            if (m_Request != null)
            {
                m_Request.Abort();
                m_Request.Dispose();
                m_Request = null;
            }
        }

        /// <summary>
        /// Returns the agent to an idle Finish state with no task and a zero retry count, ready for
        /// another Start.
        /// </summary>
        public void Reset()
        {
            Dispose();
            m_Task = null;
            m_WaitTime = 0;
            m_Status = WebRequestStatus.Finish;
            m_CurrntRetryCount = 0;
        }

        public void Start(UnityWebRequestTask task)
        {
            m_Task = task;
            SendRequest();
        }

        private void OnRequestDone()
        {
            // The body must be JSON with an integer "code" field; if parsing or the lookup fails,
            // the exception reaches Update's catch.
            JsonData responseData = LitJson.JsonMapper.ToObject(m_Request.downloadHandler.text);
            int code = (int)responseData["code"];
            if (code == 200 || code == 201 || code == 202)
            {
                lock (this)
                {
                    if (SuccessCallBack != null)
                    {
                        SuccessCallBack(this);
                    }
                }
                // The callback runs before IsDone and the Finish status are set.
                m_Task.IsDone = true;
                m_Status = WebRequestStatus.Finish;
            }
            else if (code == 205 )
            {
                // A code of 205 fails at once without using any retries.
                Fail();
            }
            else
            {
                RetryOrFail();
            }
            // The request is released in every branch; a pending retry builds a fresh one in
            // SendRequest.
            Dispose();
        }

        private void OnRequestNetError()
        {
            if (m_Request.isNetworkError || m_Request.isHttpError)
            {
                RetryOrFail();
            }
            Dispose();
        }

        // Past the retry count the request fails for good; otherwise it is sent again.
        private void RetryOrFail()
        {
            if (m_CurrntRetryCount > m_RetryCount)
            {
                Fail();
            }
            else
            {
                m_CurrntRetryCount++;
                m_Status = WebRequestStatus.Retry;
            }
        }

        private void Fail()
        {
            lock (this)
            {
                if (FailCallBack != null)
                {
                    FailCallBack(this);
                }
            }
            m_Task.IsDone = true;
            m_Status = WebRequestStatus.Finish;
        }

        public void Init()
        {

        }
    }

    /// <summary>
    /// Bundles a URL, app key, secret, SDK version and a batch's SendDataRemoveInfo into one
    /// object; the constructor stores each argument unchanged.
    /// </summary>
    public class WebRequestCallBackArg
    {
        public string m_URL;
        public string m_AppKey;
        public string m_AppSecret;
        public int m_SdkVersion;
        public SendDataRemoveInfo m_RemoveInfos;
        public WebRequestCallBackArg(string url, string appKey, string secret, int sdkVersion, SendDataRemoveInfo removeInfos)
        {
            m_URL = url;
            m_AppKey = appKey;
            m_AppSecret = secret;
            m_SdkVersion = sdkVersion;
            m_RemoveInfos = removeInfos;
        }
    }
}
