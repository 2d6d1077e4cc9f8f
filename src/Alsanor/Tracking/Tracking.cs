/*
 * The analytics entry point. Init sets the collector address and starts session tracking; Track posts
 * each event, with the parameters of every added provider, to that address and, when asked, writes it to the log.
 * A session starts after Init and after the app resumes: onSessionStart fills the event data and, once it
 * returns true, "session_start" is tracked (it is asked again each frame until then). Pausing or quitting
 * ends the session: onSessionEnd fills the data and "session_end" is tracked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alsanor.Tracking.Parameters;
using Alsanor.Foundation.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Alsanor.Tracking
{
    public static class Tracking
    {
        private const string SessionObjectName = "Alsanor.Tracking.Session";

        private static readonly CompositeParameterProvider _providers = new CompositeParameterProvider();
        private static TrackingSession _session;

        public static Func<Dictionary<string, object>, bool> onSessionStart;

        public static Action<Dictionary<string, object>> onSessionEnd;

        /// <summary>
        /// Added to each event as "fbid" when set.
        /// </summary>
        public static string facebookUserId;

        /// <summary>
        /// The address events are sent to.
        /// </summary>
        public static string url { get; private set; }

        /// <summary>
        /// Whether Track writes the events to the log.
        /// </summary>
        public static bool logEvents { get; private set; }

        /// <summary>
        /// All providers added with AddParameterProvider, as one.
        /// </summary>
        public static IParameterProvider baseParameters
        {
            get { return _providers; }
        }

        /// <summary>
        /// Call on the main thread. Calling it again keeps the providers and starts a new session if the
        /// session object is gone.
        /// </summary>
        public static void Init(string url, bool logEvents)
        {
            Tracking.url = url;
            Tracking.logEvents = logEvents;
            if (_session == null)
            {
                GameObject go = new GameObject(SessionObjectName);
                UnityEngine.Object.DontDestroyOnLoad(go);
                _session = go.AddComponent<TrackingSession>();
            }
        }

        public static void AddParameterProvider(IParameterProvider provider)
        {
            _providers.Add(provider);
        }

        public static void Track(string eventName, Dictionary<string, object> data)
        {
            Dictionary<string, object> parameters = data != null
                ? new Dictionary<string, object>(data)
                : new Dictionary<string, object>();
            _providers.AddParametersTo(parameters);
            if (!string.IsNullOrEmpty(facebookUserId))
            {
                parameters["fbid"] = facebookUserId;
            }
            Send(eventName, parameters);
            if (!logEvents)
            {
                return;
            }
            StringBuilder line = new StringBuilder("TRACKING : ").Append(eventName).Append(" {");
            bool first = true;
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                line.Append(first ? " " : ", ").Append(pair.Key).Append('=').Append(pair.Value);
                first = false;
            }
            Debug.Log(line.Append(" }").ToString());
        }

        /// <summary>
        /// Posts {"event": name, "data": parameters} as JSON to url; the answer is not waited for.
        /// </summary>
        private static void Send(string eventName, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body["event"] = eventName;
            body["data"] = parameters;
            UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JSON.Serialize(body)));
            request.SetRequestHeader("Content-Type", "application/json");
            request.SendWebRequest();
        }

        private sealed class CompositeParameterProvider : IParameterProvider
        {
            private readonly List<IParameterProvider> _list = new List<IParameterProvider>();

            public void Add(IParameterProvider provider)
            {
                lock (_list)
                {
                    _list.Add(provider);
                }
            }

            public void AddParametersTo(Dictionary<string, object> data)
            {
                IParameterProvider[] providers;
                lock (_list)
                {
                    providers = _list.ToArray();
                }
                foreach (IParameterProvider provider in providers)
                {
                    provider.AddParametersTo(data);
                }
            }
        }

        private sealed class TrackingSession : MonoBehaviour
        {
            private bool _startPending = true;
            private bool _running;

            private void Update()
            {
                if (!_startPending || onSessionStart == null)
                {
                    return;
                }
                Dictionary<string, object> data = new Dictionary<string, object>();
                if (onSessionStart(data))
                {
                    _startPending = false;
                    _running = true;
                    Track("session_start", data);
                }
            }

            private void OnApplicationPause(bool paused)
            {
                if (paused)
                {
                    EndSession();
                }
                else
                {
                    _startPending = true;
                }
            }

            private void OnApplicationQuit()
            {
                EndSession();
            }

            private void EndSession()
            {
                _startPending = false;
                if (!_running)
                {
                    return;
                }
                _running = false;
                Dictionary<string, object> data = new Dictionary<string, object>();
                if (onSessionEnd != null)
                {
                    onSessionEnd(data);
                }
                Track("session_end", data);
            }
        }
    }
}
