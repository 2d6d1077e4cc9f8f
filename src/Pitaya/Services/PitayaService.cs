/*
 * The backend client. Every call becomes one plain JSON request {"api","uid","args"} to the server
 * that TORREDOR_BACKEND names ("http://host:port/" for HTTP POST; unset or "local" for the server
 * object in this process). Answers {"status","content",...} reach the caller's callback on the main
 * thread from Update, the way a network reply would arrive a frame later.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Alsanor.Foundation.Json;
using TorreDor;

namespace Pitaya.Services
{
    /// <summary>
    /// Turns each public call into a queued request and hands the answer text to a callback once
    /// that request's task has finished. Request serializes the api, the stored uid and the args,
    /// starts the transport call and appends a Pending record; Update polls that list each frame,
    /// raises the overlay and error signals, then runs the callback. The user id and social id come
    /// from PlayerPrefs in Awake and are saved back whenever login, binding, a conflict switch or
    /// sign-out changes them. Start logs in, and a successful login then syncs the server clock,
    /// the activity list and the notices.
    /// </summary>
    public class PitayaService : MonoBehaviour, IPitayaService
    {
        /// <summary>
        /// PlayerPrefs key of the server user id; Awake reads it, and a login that returns a new id
        /// or SyncConflictUserID writes it.
        /// </summary>
        const string UserIdKey = "pitaya_user_id";
        /// <summary>
        /// PlayerPrefs key of the bound social id; an empty value is what IsLoggedIn reads as not
        /// logged in.
        /// </summary>
        const string SocialIdKey = "pitaya_social_id";

        /// <summary>
        /// One request in flight: answer completes with the reply text or faults, done receives the
        /// text, netScout says whether the overlay follows it, and retry sends the same request
        /// again.
        /// </summary>
        class Pending
        {
            public Task<string> answer;
            public RestfulCallback done;
            public bool netScout;
            public Action retry;
        }

        /// <summary>
        /// Transport for a remote backend: posts each request body to the one URL it was built with
        /// and returns the reply body as text.
        /// </summary>
        class HttpTransport : PitayaServer.IPitayaTransport
        {
            /// <summary>
            /// Shared by every HttpTransport, so repeated requests reuse one client.
            /// </summary>
            static readonly HttpClient Client = new HttpClient();
            readonly string _url;

            public HttpTransport(string url)
            {
                _url = url;
            }

            public string Handle(string requestJson)
            {
                var body = new StringContent(requestJson, Encoding.UTF8, "application/json");
                // Blocks on both the post and the body read, which is why Request runs a remote
                // transport on a worker task; an exception here faults that task, and Update then
                // handles the request as unanswered.
                return Client.PostAsync(_url, body).Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Only this class reads it; it is dispatched with a retry action or null plus a status
        /// code or error text.
        /// </summary>
        public ServerCommunicationErrorSignal serverCommunicationErrorSignal { private get; set; }

        public ServerCommunicationSignal serverCommunicationSignal { private get; set; }

        public SocialIDLoginStatusChangedSignal socialIDLoginStatusChangedSignal { get; set; }

        /// <summary>
        /// True while any request is pending; Request sets it and Update clears it when the last
        /// one has been handled.
        /// </summary>
        public bool isOnCommunication { get; set; }
        /// <summary>
        /// The content node of the last activity/list answer with status 200.
        /// </summary>
        public JSONNode activityArray { get; set; }
        /// <summary>
        /// The whole last notice/list answer with status 200, not only its content.
        /// </summary>
        public JSONNode jsonNoticeConfig { get; set; }
        /// <summary>
        /// Last synced server time, already shifted by nine hours in RespGetServerDate; nowDate
        /// moves it forward.
        /// </summary>
        public DateTime serverDate { get; set; }
        /// <summary>
        /// Becomes true after the first server/date answer with status 200; until then nowDate
        /// falls back to the local clock.
        /// </summary>
        public bool isServerConect { get; set; }
        /// <summary>
        /// Time.realtimeSinceStartup at that sync, the base nowDate measures elapsed time from.
        /// </summary>
        public float gameTimeOfLastSynServer { get; set; }
        /// <summary>
        /// Code from the last invite/code answer with status 200; an answer without a code keeps
        /// the previous one.
        /// </summary>
        public string invite_id { get; set; }

        /// <summary>
        /// The server time of the last sync moved on by the game time since then; the local clock
        /// until a sync has happened.
        /// </summary>
        public DateTime nowDate
        {
            get
            {
                if (!isServerConect)
                    return DateTime.Now;
                // Example: synced with serverDate 12:00:00 at realtimeSinceStartup 100, read at
                // 130.5, gives 12:00:30.5. realtimeSinceStartup is not scaled by Time.timeScale,
                // so slowing the game does not slow this clock.
                return serverDate.AddSeconds(Time.realtimeSinceStartup - gameTimeOfLastSynServer);
            }
        }

        public event Action<SocialConflictData> OnSocialConflictIDCallback;
        public event Action OnBindSocialIDCallback;
        public event Action<string> OnGetBindUserIDBySocialID;
        public event Action OnResolveConflictCallback;

        /// <summary>
        /// Chosen on the first Request by the transport property and kept from then on.
        /// </summary>
        private PitayaServer.IPitayaTransport _transport;
        /// <summary>
        /// Kept in send order; Update handles completed entries in this order, whatever order they
        /// completed in.
        /// </summary>
        private readonly List<Pending> _pending = new List<Pending>();
        /// <summary>
        /// Empty until login returns an id; each request carries the value current when it is sent.
        /// </summary>
        private string _uid;
        private string _socialId;
        /// <summary>
        /// Both set by InitUserDataContext; the bucket read and write check them before use.
        /// </summary>
        private IUser _user;
        private SaveUserSignal _saveUser;

        private PitayaServer.IPitayaTransport transport
        {
            get
            {
                if (_transport == null)
                {
                    // Read only once, so changing the variable after the first request does not
                    // change this component's transport.
                    string backend = Environment.GetEnvironmentVariable("TORREDOR_BACKEND");
                    if (string.IsNullOrEmpty(backend) || backend == "local")
                        _transport = PitayaServer.LocalPitayaServer.Shared;
                    else
                        _transport = new HttpTransport(backend);
                }
                return _transport;
            }
        }

        void Awake()
        {
            // Loaded in Awake so that the login request sent from Start already carries the stored
            // uid.
            _uid = PlayerPrefs.GetString(UserIdKey, "");
            _socialId = PlayerPrefs.GetString(SocialIdKey, "");
        }

        void Start()
        {
            GetUserIDs();
        }

        void Update()
        {
            // RemoveAt with i-- keeps the entry that slides into slot i from being skipped. A
            // callback that calls Request appends to this list, and an in-process answer is
            // already complete, so that new request is also handled in this same pass.
            for (int i = 0; i < _pending.Count; i++)
            {
                Pending p = _pending[i];
                if (!p.answer.IsCompleted)
                    continue;
                _pending.RemoveAt(i--);
                // Cleared before the callback runs, so a callback that sends another request sets
                // it back to true.
                isOnCommunication = _pending.Count > 0;
                // A faulted task, such as a failed HTTP post, is handled like a missing answer.
                string json = p.answer.IsFaulted ? null : p.answer.Result;
                JSONNode node;
                // 0 stands both for no answer and for text that does not parse.
                int status = json == null ? 0 : Status(json, out node);
                // The overlay (NetScoutMediator) counts a request it follows from its start (false) to its success
                // (true); a lost answer shows the error with a retry of the request instead. Kicked out (1001) and
                // maintenance (10001) answers to any request show their own screens.
                if ((status == 1001 || status == 10001) && serverCommunicationErrorSignal != null)
                    serverCommunicationErrorSignal.Dispatch(null, status.ToString());
                else if (p.netScout && json == null && serverCommunicationErrorSignal != null)
                    serverCommunicationErrorSignal.Dispatch(p.retry, "network_error");
                else if (p.netScout && serverCommunicationSignal != null)
                    serverCommunicationSignal.Dispatch(true);
                // The callback still runs on a lost answer, with a body whose status is 0, so
                // callers learn of the failure through their usual status check.
                if (json == null)
                {
                    Debug.LogWarning("PitayaService: no answer from the server");
                    json = "{\"status\":0}";
                }
                if (p.done != null)
                    p.done(json);
            }
        }

        /// <summary>
        /// Sends one request; done gets the answer text later, on the main thread.
        /// </summary>
        private void Request(string api, Dictionary<string, object> args, RestfulCallback done, bool netScout = false)
        {
            // Example: with uid "u1", Request("friend/list", Args("type", 1), cb) sends api
            // "friend/list", uid "u1" and args {"type":1}; null args go out as an empty object.
            var request = new Dictionary<string, object>();
            request["api"] = api;
            request["uid"] = _uid ?? "";
            request["args"] = args ?? new Dictionary<string, object>();
            string text = JSON.Serialize(request);
            PitayaServer.IPitayaTransport target = transport;
            // The in-process server answers synchronously, giving an already completed task; a
            // remote transport runs on the thread pool so the frame is not held.
            Task<string> answer = target is PitayaServer.LocalPitayaServer
                ? Task.FromResult(target.Handle(text))
                : Task.Run(() => target.Handle(text));
            // Dispatched before the answer is queued, so the overlay starts counting even when the
            // answer is already there.
            if (netScout && serverCommunicationSignal != null)
                serverCommunicationSignal.Dispatch(false);
            isOnCommunication = true;
            // retry calls Request again with the same arguments, so a retried request gets a new
            // Pending entry and the uid current at that time.
            _pending.Add(new Pending { answer = answer, done = done, netScout = netScout, retry = () => Request(api, args, done, netScout) });
        }

        /// <summary>
        /// Takes alternating keys and values; each key must be a string or the cast throws, an odd
        /// last item is dropped, and a repeated key keeps the later value. Example: Args("page", 2,
        /// "name", "a") gives {page:2, name:"a"}.
        /// </summary>
        private static Dictionary<string, object> Args(params object[] pairs)
        {
            var args = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                args[(string)pairs[i]] = pairs[i + 1];
            return args;
        }

        /// <summary>
        /// Returns 0 with node null when the text does not parse, and 0 when there is no status
        /// field; callers check for 200 before reading node.
        /// </summary>
        private static int Status(string json, out JSONNode node)
        {
            node = null;
            try
            {
                node = JSON.Deserialize(json);
            }
            catch (Exception)
            {
            }
            return node == null ? 0 : node.GetInt("status", 0);
        }

        private static List<string> DateWindow(List<string> activityTime)
        {
            return activityTime ?? new List<string>();
        }

        /// <summary>
        /// Example: a list with one item gives start as that item and end as ""; null or an empty
        /// list gives both as "".
        /// </summary>
        private static Dictionary<string, object> WindowArgs(List<string> activityTime)
        {
            List<string> window = DateWindow(activityTime);
            return Args("start", window.Count > 0 ? window[0] : "", "end", window.Count > 1 ? window[1] : "");
        }

        /// <summary>
        /// Form values are sent as strings under their own keys, and the request carries the stored
        /// uid.
        /// </summary>
        public void call_api(string query, string uid, RestfulCallback callback = null, Dictionary<string, string> formData = null, bool netScout = false)
        {
            var args = new Dictionary<string, object>();
            if (formData != null)
                foreach (var pair in formData)
                    args[pair.Key] = pair.Value;
            Request(query, args, callback, netScout);
        }

        public void syncFBFriendIds(string fbids)
        {
            Request("friend/fbsync", Args("fbids", fbids), null);
        }

        public void getRankList(int page, string cur_name, string cur_avatar, int cur_level, int cur_stars, string banner, RestfulCallback callback = null)
        {
            Request("rank/list", Args("page", page, "name", cur_name, "avatar", cur_avatar, "level", cur_level, "stars", cur_stars, "banner", banner), callback);
        }

        public void getFriendList(FriendType type, RestfulCallback callback = null)
        {
            Request("friend/list", Args("type", (int)type), callback);
        }

        /// <summary>
        /// Only fetches a code, which updates invite_id when the answer succeeds.
        /// </summary>
        public void inviteShare(SocialType socialType)
        {
            getInviteCode(socialType, null);
        }

        public void getInviteCode(SocialType socialType, RestfulCallback callback)
        {
            Request("invite/code", Args("social", socialType.ToString()), json =>
            {
                JSONNode node;
                if (Status(json, out node) == 200)
                    invite_id = node.GetString("code", invite_id);
                if (callback != null)
                    callback(json);
            });
        }

        public void getInviteCount(RestfulCallback callback = null)
        {
            Request("invite/count", null, callback);
        }

        public void addFriendByCode(string inviteCode, RestfulCallback callback = null)
        {
            Request("friend/addByCode", Args("code", inviteCode), callback);
        }

        public void addFriendById(string friendID, RestfulCallback callback = null)
        {
            Request("friend/addById", Args("fid", friendID), callback);
        }

        public void searchByCode(string inviteCode, RestfulCallback callback = null)
        {
            Request("friend/search", Args("code", inviteCode), callback);
        }

        public void deleteFriend(string fids, RestfulCallback callback = null)
        {
            Request("friend/delete", Args("fids", fids), callback);
        }

        public void getLevelScore(int level, int count = 3, RestfulCallback callback = null)
        {
            Request("level/score", Args("level", level, "count", count), callback);
        }

        public void sendMail(string sendType, string fids, int num = 1, RestfulCallback callback = null)
        {
            Request("mail/send", Args("type", sendType, "fids", fids, "num", num), callback);
        }

        public void recieveMail(string mail_id, RestfulCallback callback = null)
        {
            Request("mail/receive", Args("mids", mail_id), callback);
        }

        public void getMailList(RestfulCallback callback = null)
        {
            Request("mail/list", null, callback);
        }

        public void getMailCount(RestfulCallback callback = null)
        {
            Request("mail/count", null, callback);
        }

        public void syncPlayerData(string userName, string avatar, int totalstars, int levels, int current_level, int level_stars, int level_score, int recieve_heart, int event_levels, string banner, RestfulCallback callback = null, bool netScout = false)
        {
            Request("player/sync", Args("name", userName, "avatar", avatar, "totalstars", totalstars, "levels", levels,
                "current_level", current_level, "level_stars", level_stars, "level_score", level_score,
                "recieve_heart", recieve_heart, "event_levels", event_levels, "banner", banner), callback, netScout);
        }

        /// <summary>
        /// Null data sends nothing, so the callback is never called.
        /// </summary>
        public void syncEcnomicLaw(EcnomicLawData data, string source, RestfulCallback callback = null)
        {
            if (data == null)
                return;
            Request("economy/sync", Args("source", source, "data", data), callback);
        }

        /// <summary>
        /// There are no remote pictures: a local file that exists is loaded as a blank texture,
        /// anything else is an error.
        /// </summary>
        public void loadTextureFile(string localfile, string remoteFile, Action<Texture> doneAction, Action errorAction)
        {
            if (!string.IsNullOrEmpty(localfile) && System.IO.File.Exists(localfile))
            {
                if (doneAction != null)
                    doneAction(new Texture2D(2, 2));
            }
            else if (errorAction != null)
            {
                errorAction();
            }
        }

        public void getFBBind(string fb_id, RestfulCallback callback = null)
        {
            Request("fb/bind", Args("fb_id", fb_id), callback);
        }

        public void pushLog(Dictionary<string, string> formData = null)
        {
            var args = new Dictionary<string, object>();
            if (formData != null)
                foreach (var pair in formData)
                    args[pair.Key] = pair.Value;
            Request("log/push", args, null);
        }

        public void friendRequest(string friendID, RestfulCallback callback = null)
        {
            Request("friend/request", Args("fid", friendID), callback);
        }

        public void friendAccept(string friendID, RestfulCallback callback = null)
        {
            Request("friend/accept", Args("fid", friendID), callback);
        }

        /// <summary>
        /// netScout defaults to true here and in checkAll, checkIn and getCheckIn, so the overlay
        /// follows these requests unless told otherwise.
        /// </summary>
        public void pingServer(RestfulCallback callback = null, bool netScout = true)
        {
            Request("ping", null, callback, netScout);
        }

        public void checkAll(RestfulCallback callback = null, bool netScout = true)
        {
            Request("checkin/all", null, callback, netScout);
        }

        public void checkIn(RestfulCallback callback = null, bool netScout = true, List<string> activityTime = null)
        {
            Request("checkin/do", WindowArgs(activityTime), callback, netScout);
        }

        public void getCheckIn(RestfulCallback callback = null, bool netScout = true, List<string> activityTime = null)
        {
            Request("checkin/get", WindowArgs(activityTime), callback, netScout);
        }

        /// <summary>
        /// Unlike the other check-in calls, netScout defaults to false.
        /// </summary>
        public void eventCheckIn(RestfulCallback callback = null, bool netScout = false, List<string> activityTime = null)
        {
            Request("checkin/event", WindowArgs(activityTime), callback, netScout);
        }

        public void getActivitySwitch(RestfulCallback callback = null, bool netScout = false)
        {
            Request("activity/switch", null, callback, netScout);
        }

        /// <summary>
        /// A failed answer leaves the previous activityArray in place.
        /// </summary>
        public void SyncActivityConfig()
        {
            Request("activity/list", null, json =>
            {
                JSONNode node;
                if (Status(json, out node) == 200)
                    activityArray = node.GetNode("content");
            });
        }

        public void getNoticeList(RestfulCallback callback = null)
        {
            Request("notice/list", null, json =>
            {
                JSONNode node;
                if (Status(json, out node) == 200)
                    jsonNoticeConfig = node;
                if (callback != null)
                    callback(json);
            });
        }

        public void getServerDate(RestfulCallback callback = null)
        {
            // Without a callback the answer goes to RespGetServerDate; a caller's own callback
            // replaces it, and then the clock is not synced.
            Request("server/date", null, callback ?? RespGetServerDate);
        }

        /// <summary>
        /// Reads its argument as milliseconds since the Unix epoch in UTC; example: 1500 gives the
        /// epoch plus 1.5 seconds.
        /// </summary>
        public DateTime DateTimeFromUnixTimestampMillis(long servertime)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(servertime);
        }

        /// <summary>
        /// Server time is in seconds since the epoch; the game keeps it as Japan time (UTC+9), as
        /// the callers of getServerDate do.
        /// </summary>
        public void RespGetServerDate(string json)
        {
            JSONNode node;
            if (Status(json, out node) == 200)
            {
                // Example: content 3600 becomes 3,600,000 ms, one hour after the epoch, then nine
                // hours are added, giving ten hours after it. A 200 answer with no content gives
                // the epoch plus nine hours and still marks the clock as synced.
                serverDate = DateTimeFromUnixTimestampMillis(node.GetLong("content", 0L) * 1000).AddHours(9.0);
                gameTimeOfLastSynServer = Time.realtimeSinceStartup;
                isServerConect = true;
            }
        }

        public long GetCurrentServerTimestampSeconds()
        {
            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Subtracting the epoch plus nine hours removes the shift RespGetServerDate added, so
            // serverDate at epoch plus 9 h 60 s gives 60. Before a sync nowDate is the local
            // DateTime.Now, to which the same nine-hour offset is applied.
            return (long)(nowDate - unixStart.AddHours(9)).TotalSeconds;
        }

        public void SyncUserSocialIDs()
        {
            // Re-sends the stored social id; SocialName stays empty because only the id goes to
            // the server.
            if (!string.IsNullOrEmpty(_socialId))
                PutSocialBindID(new SocialData { SocialName = "", SocialID = _socialId });
        }

        /// <summary>
        /// Logs in with the stored user id; the server makes a new account when there is none.
        /// </summary>
        public void GetUserIDs()
        {
            Request("user/login", null, json =>
            {
                JSONNode node;
                if (Status(json, out node) != 200)
                    return;
                string uid = node.GetNode("content").GetString("user_id", null);
                // An empty or unchanged id leaves the stored one as it is.
                if (!string.IsNullOrEmpty(uid) && uid != _uid)
                {
                    _uid = uid;
                    PlayerPrefs.SetString(UserIdKey, uid);
                    PlayerPrefs.Save();
                }
                // These follow the login, so they carry the uid it may have just set.
                getServerDate(null);
                // The activities and notices that the configs (ConfigService) and the map read from here.
                SyncActivityConfig();
                getNoticeList(null);
            });
        }

        public void InitUserDataContext(IUser userParameter, SaveUserSignal saveUserParameter)
        {
            _user = userParameter;
            _saveUser = saveUserParameter;
        }

        public void WriteToBucket()
        {
            // Nothing is written before login or without a user; what is sent is the result of
            // ExportToNetwork.
            if (_user == null || string.IsNullOrEmpty(_uid))
                return;
            Request("bucket/write", Args("bucket", "userData", "data", _user.ExportToNetwork()), null);
        }

        public void ReadFromBucket()
        {
            // A player not logged in yet has no account, so the server holds no copy to merge with: the local profile
            // stands as merged.
            if (string.IsNullOrEmpty(_uid) && _user != null)
            {
                _user.isMergered = true;
                return;
            }
            Request("bucket/read", Args("bucket", "userData"), json =>
            {
                JSONNode node;
                // A failed read or a missing user leaves isMergered unchanged and sends no save
                // signal.
                if (Status(json, out node) != 200 || _user == null)
                    return;
                // No copy on the server yet: the local profile stands as merged.
                JSONNode data = node.GetNode("content");
                if (data == null)
                    _user.isMergered = true;
                else
                    _user.UpdateNetwork(data);
                // Sent after either branch, once the profile is merged or marked as merged.
                if (_saveUser != null)
                    _saveUser.Dispatch(true);
            });
        }

        /// <summary>
        /// Gets the game-master commands ({"data":[...]}) read from the Command bucket.
        /// </summary>
        public Action<JSONNode> readFinishedCallBack;

        public void ReadGmCommandFromBucket()
        {
            Request("bucket/read", Args("bucket", "Command"), json =>
            {
                JSONNode node;
                if (Status(json, out node) != 200)
                    return;
                JSONNode content = node.GetNode("content");
                if (content != null && readFinishedCallBack != null)
                    readFinishedCallBack(content);
            });
        }

        /// <summary>
        /// Wraps the commands as {"data": commands}, the shape ReadGmCommandFromBucket hands to
        /// readFinishedCallBack after a read.
        /// </summary>
        public void WriteGmCommandToBucket(JSONArray commands)
        {
            var data = JSON.Factory.CreateObject();
            data["data"] = commands;
            Request("bucket/write", Args("bucket", "Command", "data", data), null);
        }

        /// <summary>
        /// The server's answer status is passed as the STATUS header, the way IAPService reads it.
        /// </summary>
        public void ValidateReceipt(string productID, string transactionID, string receipt, string storeType, RestfulHeadersCallback callback = null)
        {
            Request("receipt/validate", Args("product_id", productID, "transaction_id", transactionID, "receipt", receipt, "store", storeType), json =>
            {
                JSONNode node;
                int status = Status(json, out node);
                var headers = new Dictionary<string, string>();
                // Example: status 409 gives "HTTP/1.1 409 Error"; a lost or unparsable answer
                // gives "HTTP/1.1 0 Error".
                headers["STATUS"] = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Error");
                if (callback != null)
                    callback(headers, json);
            });
        }

        public void PutSocialBindID(SocialData sData)
        {
            // Null sData sends nothing and raises no event.
            if (sData == null)
                return;
            Request("social/put", Args("social_id", sData.SocialID), json =>
            {
                JSONNode node;
                int status = Status(json, out node);
                // Any status other than 200, 409 or 410 raises no event at all.
                if (status == 200)
                {
                    // The social id is stored only after the server accepts it.
                    _socialId = sData.SocialID;
                    PlayerPrefs.SetString(SocialIdKey, _socialId);
                    PlayerPrefs.Save();
                    if (OnBindSocialIDCallback != null)
                        OnBindSocialIDCallback();
                }
                else if (status == 409 || status == 410)
                {
                    var conflict = new SocialConflictData();
                    conflict.conflictSocialData = sData;
                    JSONNode content = node.GetNode("content");
                    // 410, or 409 with has_social_id true, gives NEW_SOCIALID_VS_OLD_SOCIALID; any
                    // other 409 gives NO_SOCIALID_VS_OLD_SOCIALID.
                    bool mine = status == 410 || (content != null && content.GetBoolean("has_social_id", false));
                    conflict.conflictType = mine ? SocialConflictData.SocialConflictType.NEW_SOCIALID_VS_OLD_SOCIALID
                        : SocialConflictData.SocialConflictType.NO_SOCIALID_VS_OLD_SOCIALID;
                    if (content != null)
                    {
                        // This is the id SyncConflictUserID switches to; without content it stays
                        // unset, and that switch then returns without doing anything.
                        conflict.conflictUserID = content.GetString("user_id", null);
                        // Stays a blank User when content has no data node.
                        var other = new User();
                        JSONNode data = content.GetNode("data");
                        if (data != null)
                            other.UpdateNetwork(data);
                        conflict.conflictUserData = other;
                    }
                    if (OnSocialConflictIDCallback != null)
                        OnSocialConflictIDCallback(conflict);
                }
            });
        }

        public void GetSocialBindID(SocialData sData)
        {
            if (sData == null)
                return;
            Request("social/get", Args("social_id", sData.SocialID), json =>
            {
                JSONNode node;
                // Listeners get null for any failure or lost answer.
                string uid = Status(json, out node) == 200 ? node.GetString("content", null) : null;
                if (OnGetBindUserIDBySocialID != null)
                    OnGetBindUserIDBySocialID(uid);
            });
        }

        /// <summary>
        /// Switches this device to the other account and loads its save data.
        /// </summary>
        public void SyncConflictUserID(SocialConflictData conflictData)
        {
            if (conflictData == null || string.IsNullOrEmpty(conflictData.conflictUserID))
                return;
            // Saved before the bucket read, so that read already carries the other account's uid.
            _uid = conflictData.conflictUserID;
            PlayerPrefs.SetString(UserIdKey, _uid);
            if (conflictData.conflictSocialData != null)
            {
                _socialId = conflictData.conflictSocialData.SocialID;
                PlayerPrefs.SetString(SocialIdKey, _socialId);
            }
            PlayerPrefs.Save();
            ReadFromBucket();
            // Sent after the bucket read; with the in-process server both answers are complete at
            // once and the read is handled first. The event fires on any answer to the ping,
            // failed ones included.
            Request("ping", null, json =>
            {
                if (OnResolveConflictCallback != null)
                    OnResolveConflictCallback();
            });
        }

        public void GameCenterSignin()
        {
            SocialSignin("GameCenter");
        }

        public void GooglePlaySignin(bool silent)
        {
            SocialSignin("GooglePlay");
        }

        private void SocialSignin(string socialName)
        {
            // The status signal fires whatever the result; only a success binds the platform's
            // local user id through PutSocialBindID.
            UnityEngine.Social.localUser.Authenticate(success =>
            {
                if (socialIDLoginStatusChangedSignal != null)
                    socialIDLoginStatusChangedSignal.Dispatch(success);
                if (success)
                    PutSocialBindID(new SocialData { SocialName = socialName, SocialID = UnityEngine.Social.localUser.id });
            });
        }

        public void SignOut()
        {
            // Clears only the local social id; the server user id and the stored uid stay.
            _socialId = "";
            PlayerPrefs.SetString(SocialIdKey, "");
            PlayerPrefs.Save();
            if (socialIDLoginStatusChangedSignal != null)
                socialIDLoginStatusChangedSignal.Dispatch(false);
        }

        public bool IsLoggedIn()
        {
            return !string.IsNullOrEmpty(_socialId);
        }

        public PitayaUserIDData GetPitayaUserIDData()
        {
            // Null before login has returned an id.
            if (string.IsNullOrEmpty(_uid))
                return null;
            return new PitayaUserIDData { user_id = _uid };
        }

        /// <summary>
        /// This server has one kind of id, so isSbsID is always false.
        /// </summary>
        public void GetServiceID(out bool isSbsID, out string serviceiD)
        {
            isSbsID = false;
            serviceiD = _uid ?? "";
        }
    }
}
