/*
 * Collects analytics events, sends them in batches to the logging server and keeps the client
 * clock in step with the server's time, all driven by Unity frame and application callbacks. Init
 * creates the sender and a pool of request agents, then asks for the server time; sending stays
 * blocked until that time arrives. Each Update counts down the send and time-retry timers and
 * pumps UnityWebRequestComponent, whose agents call back into OnRequestSuccess or OnRequestFail.
 * Sent data is removed only after a successful upload. Pending events are saved when the app quits
 * or loses focus.
 */
using UnityEngine;
using LitJson;
using System;

using System.Collections.Generic;

namespace EvleRix.Data
{
    public class WebRequestManager : MonoBehaviour
    {
        private int m_RetryCount = 2;
        private float m_RetryInterval = 30f;
        private float m_SendEventInterval = 10f;
        private float m_RequestServerTimeInterval = 60f;
        private int m_AgentCount = 5;

        /// <summary>
        /// Created on first access of Insatnce on a new GameObject kept across scene loads with
        /// DontDestroyOnLoad; every later access returns that same component.
        /// </summary>
        private static WebRequestManager m_Insatnce = null;
        public static WebRequestManager Insatnce
        {
            get
            {
                if (m_Insatnce == null)
                {
                    var mgr = new GameObject("WebRequestManager");
                    m_Insatnce = mgr.AddComponent<WebRequestManager>();
                    DontDestroyOnLoad(mgr);
                }

                return m_Insatnce;
            }
        }

        /// <summary>
        /// The retry settings and AgentCount are read only by AddAgent during Init, so changing
        /// them afterwards does not affect agents that already exist.
        /// </summary>
        public int RetryCount
        {
            get { return m_RetryCount; }
            set { m_RetryCount = value; }
        }

        public float RetryInterval
        {
            get { return m_RetryInterval; }
            set { m_RetryInterval = value; }
        }

        private const string c_PrdLogURL = "https://data.analytics.example/v3/{0}/log";
        private const string c_DevLogURL = "https://data-dev.analytics.example:6011/v3/{0}/log";

        /// <summary>
        /// The returned format string takes the app key as {0}; TimeURL also takes the SDK version
        /// as {1}.
        /// </summary>
        public string LogURL
        {
            get
            {
                if (m_IsDev)
                {
                    return c_DevLogURL;
                }
                else
                {
                    return c_PrdLogURL;
                }
            }
        }

        private const string c_PrdTimeURL = "https://data.analytics.example/v3/{0}/time?sdk_version={1}";
        private const string c_DevTimeURL = "https://data-dev.analytics.example:6011/v3/{0}/time?sdk_version={1}";

        public string TimeURL
        {
            get
            {
                if (m_IsDev)
                {
                    return c_DevTimeURL;
                }
                else
                {
                    return c_PrdTimeURL;
                }
            }
        }

        /// <summary>
        /// These events are raised from Update, OnApplicationFocus and OnApplicationQuit, and
        /// ServerTimeUpdate is raised after each stored server timestamp, so handlers run on
        /// Unity's main thread.
        /// </summary>
        public event Action OnResume
        {
            add { m_OnResume += value; }
            remove { m_OnResume -= value; }
        }

        public event Action OnBackground
        {
            add { m_OnBackground += value; }
            remove { m_OnBackground -= value; }
        }

        public event Action OnExit
        {
            add { m_OnExit += value; }
            remove { m_OnExit -= value; }
        }

        public event Action OnUpdate
        {
            add { m_OnUpdate += value; }
            remove { m_OnUpdate -= value; }
        }

        public event Action ServerTimeUpdate
        {
            add { m_ServerTimeUpdate += value; }
            remove { m_ServerTimeUpdate -= value; }
        }

        private event Action m_OnResume;
        private event Action m_OnBackground;
        private event Action m_OnExit;
        private event Action m_OnUpdate;
        private event Action m_ServerTimeUpdate;

        private bool m_IsDev;

        public bool isDev
        {
            get { return m_IsDev; }
        }

        public float SendEventInterval
        {
            get { return m_SendEventInterval; }
            set { m_SendEventInterval = value; }
        }

        public float RequestServerTimeInterval
        {
            get { return m_RequestServerTimeInterval; }
            set { m_RequestServerTimeInterval = value; }
        }

        /// <summary>
        /// Unity's reachability only reports whether a network route exists, not whether the server
        /// answers.
        /// </summary>
        private bool NetConnected
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        /// <summary>
        /// While true, PushEvent drops new events rather than queueing them, and SendEvent does
        /// nothing.
        /// </summary>
        private bool m_Pause;

        public bool Pause
        {
            get { return m_Pause; }
            set { m_Pause = value; }
        }

        private float m_SendWaitingTime;

        private float m_RequestTimeWaitingTime;

        /// <summary>
        /// Set by RequestServerTime and cleared only by a successful time response; while set,
        /// SendEvent returns early and TimingRequestServerTime keeps asking again.
        /// </summary>
        private bool m_WaitServerTimeRequest;

        private SendDataManager m_SenderManager;

        public int AgentCount
        {
            get { return m_AgentCount; }
            set { m_AgentCount = value; }
        }

        /// <summary>
        /// Must run before PushEvent or SendEvent, which use m_SenderManager. The agents are added
        /// before the first time request so that request has an agent to run on. Each call adds
        /// another m_AgentCount agents.
        /// </summary>
        public void Init(bool isDev)
        {
            m_IsDev = isDev;
            m_SenderManager = new SendDataManager();
            m_SenderManager.Init();
            AddAgent();
            RequestServerTime();
        }

        public void PushEvent(string dataTag, object eventData, int sdkVersion)
        {
            if (m_Pause)
            {
                return;
            }

            m_SenderManager.PushEvent(dataTag, eventData, sdkVersion);
        }

        /// <summary>
        /// Runs only when not paused, the server time is known and a network route exists. It takes
        /// the pending events grouped by tag and posts one encrypted request per tag.
        /// </summary>
        public void SendEvent()
        {
            if (m_Pause)
            {
                return;
            }
            try
            {
                if (m_WaitServerTimeRequest)
                {
                    return;
                }

                if (!NetConnected)
                {
                    return;
                }

                var permanentDataManager = PermanentDataManager.Instance;
                var appSecret = permanentDataManager.GetAppSecret();
                var appkey = permanentDataManager.GetAppKey();
                // timeStamp is read once, so every tag in this call is sent with the same time.
                var timeStamp = permanentDataManager.GetCurrentTime();
                var serverTimeDiff = permanentDataManager.GetServerTimeDiff();

                // GetSendEvents fills this map per tag; each entry travels in that tag's callback
                // argument, so a success removes exactly the data that request carried.
                Dictionary<int, SendDataRemoveInfo> removeInfos = new Dictionary<int, SendDataRemoveInfo>();

                var tagDatas = m_SenderManager.GetSendEvents(serverTimeDiff, removeInfos);

                if (tagDatas == null)
                {
                    return;
                }

                if (tagDatas.Count < 1)
                {
                    return;
                }

                foreach (var kv in tagDatas)
                {
                    var logURL = string.Format(LogURL, appkey);
                    // The JSON payload is encrypted with XXTEA under the app secret and turned
                    // into Base64, while the outer SendData keeps the app key and timestamp
                    // readable.
                    var packData = new CheckCodeTagData(timeStamp, kv.Value, PitayaDataUtils.GenerateCheckCodeStr(10), kv.Key);
                    var jsonData = JsonMapper.ToJson(packData);
                    var data = Xxtea.XXTEA.EncryptToBase64String(jsonData, appSecret);
                    var sendData = new SendData(appkey, timeStamp, data);
                    var jsonTag = JsonMapper.ToJson(sendData);
                    var callbackArg = new WebRequestCallBackArg(logURL, appkey, appSecret, kv.Key, removeInfos[kv.Key]);
                    UnityWebRequestComponent.Instance.JsonDataPostRequest(logURL, jsonTag, callbackArg);
                }
            }
            catch (Exception)
            {
                // Any exception calls ClearCacheSendData and is then rethrown, so the caller still
                // sees the failure.
                m_SenderManager.ClearCacheSendData();
                throw;
            }
        }

        public void RequestServerTime()
        {
            // The flag is set before the request goes out, so no events are sent until the
            // response comes back.
            m_WaitServerTimeRequest = true;

            var appkey = PermanentDataManager.Instance.GetAppKey();

            var sdkVersion = PermanentDataManager.Instance.GetSdkVersion();

            var logURL = string.Format(TimeURL, appkey, sdkVersion);

            var callbackArg = new WebRequestTimeCallBackArg(logURL);

            UnityWebRequestComponent.Instance.GetRequest(logURL, null, callbackArg);
        }

        /// <summary>
        /// On success the flag is cleared and the timestamp stored, and SendEvent runs at once so
        /// events held back while waiting go out before ServerTimeUpdate listeners are told.
        /// </summary>
        private void OnRequestTimeSuccess(ITaskAgent<UnityWebRequestTask> result)
        {
            var requestAgent = result as WebRequestAgent;

            m_WaitServerTimeRequest = false;

            JsonData jsonData = JsonMapper.ToObject(requestAgent.Request.downloadHandler.text);

            PermanentDataManager.Instance.SetTimeStamp((int)jsonData["data"]["timestamp"]);

            SendEvent();

            if (m_ServerTimeUpdate != null)
            {
                m_ServerTimeUpdate();
            }
        }

        private void OnRequestTimeFail(ITaskAgent<UnityWebRequestTask> result)
        {
            Debug.Log("request server time fail");
        }

        /// <summary>
        /// Time and event requests share the same agents and callbacks. A task whose UserData is a
        /// WebRequestCallBackArg is an event upload, and anything else is handled as a time
        /// response.
        /// </summary>
        private void OnRequestSuccess(ITaskAgent<UnityWebRequestTask> result)
        {
            var requestAgent = result as WebRequestAgent;
            if ((requestAgent.Task.UserData as WebRequestCallBackArg) != null)
            {
                OnEventRequestSuccess(result);
            }
            else
            {
                OnRequestTimeSuccess(result);
            }
        }

        private void OnRequestFail(ITaskAgent<UnityWebRequestTask> result)
        {
            var requestAgent = result as WebRequestAgent;
            if ((requestAgent.Task.UserData as WebRequestCallBackArg) != null)
            {
                OnEventRequestFail(result);
            }
            else
            {
                OnRequestTimeFail(result);
            }
        }

        /// <summary>
        /// Data leaves the sender only here, so a failed upload keeps its events for a later send.
        /// </summary>
        private void OnEventRequestSuccess(ITaskAgent<UnityWebRequestTask> result)
        {
            var requestAgent = result as WebRequestAgent;

            var callbackArg = requestAgent.Task.UserData as WebRequestCallBackArg;

            m_SenderManager.RemoveSendedData(callbackArg.m_RemoveInfos);
        }

        /// <summary>
        /// When the request itself succeeded and the body carries code 205, the body's timestamp is
        /// stored and ServerTimeUpdate raised. The events stay queued, so the next send goes out
        /// with the new time.
        /// </summary>
        private void OnEventRequestFail(ITaskAgent<UnityWebRequestTask> result)
        {
            var requestAgent = result as WebRequestAgent;
            Debug.LogError(requestAgent.Request.downloadHandler.text);

            if (!requestAgent.Request.isHttpError && !requestAgent.Request.isNetworkError)
            {
                JsonData jsonData = JsonMapper.ToObject(requestAgent.Request.downloadHandler.text);
                if ((int)jsonData["code"] == 205)
                {
                    PermanentDataManager.Instance.SetTimeStamp((long)jsonData["data"]["timestamp"]);
                    if (m_ServerTimeUpdate != null)
                    {
                        m_ServerTimeUpdate();
                    }
                }
            }
        }

        private void AddAgent()
        {
            for (int i = 0; i < m_AgentCount; i++)
            {
                WebRequestAgent agent = new WebRequestAgent(m_RetryCount, m_RetryInterval, OnRequestSuccess, OnRequestFail);
                UnityWebRequestComponent.Instance.AddAgent(agent);
            }
        }

        /// <summary>
        /// Time.deltaTime accumulates until it reaches the interval. With 10 s, the first frame at
        /// or past 10 s sends and resets to 0 rather than carrying the overshoot, so sends come a
        /// little more than 10 s apart.
        /// </summary>
        private void TimingSendEvent()
        {
            if (m_SendWaitingTime < m_SendEventInterval)
            {
                m_SendWaitingTime += Time.deltaTime;
                return;
            }

            SendEvent();
            m_SendWaitingTime = 0;
        }

        private void TimingWebglSaveData()
        {
        }

        /// <summary>
        /// This runs only while a time request is outstanding. With 60 s, if no successful answer
        /// has come after 60 s of frames, the request is sent again.
        /// </summary>
        private void TimingRequestServerTime()
        {
            if (m_WaitServerTimeRequest)
            {
                if (m_RequestTimeWaitingTime < m_RequestServerTimeInterval)
                {
                    m_RequestTimeWaitingTime += Time.deltaTime;
                    return;
                }

                m_RequestTimeWaitingTime = 0;

                RequestServerTime();
            }
        }

        /// <summary>
        /// Request callbacks fire from the UnityWebRequestComponent.Update call, so they happen
        /// after this frame's timers have run.
        /// </summary>
        private void Update()
        {
            if (m_OnUpdate != null)
            {
                m_OnUpdate();
            }

            TimingSendEvent();

            TimingRequestServerTime();

            TimingWebglSaveData();

            UnityWebRequestComponent.Instance.Update();
        }

        /// <summary>
        /// OnExit listeners run before SaveCache, so events they push can be included in the saved
        /// cache.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (m_OnExit != null)
            {
                m_OnExit();
            }

            m_SenderManager.SaveCache();
        }

        /// <summary>
        /// On regaining focus, sending is tried at once if the network is up and the time is known.
        /// On losing focus the cache is saved, since the app may not get another callback.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                if (m_OnResume != null)
                {
                    m_OnResume();
                }

                if (NetConnected && !m_WaitServerTimeRequest)
                {
                    SendEvent();
                }
            }
            else
            {
                if (m_OnBackground != null)
                {
                    m_OnBackground();
                }

                m_SenderManager.SaveCache();
            }
        }
    }
}
