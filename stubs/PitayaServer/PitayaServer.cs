// Stands in for the game's backend server (the one Pitaya.Services.PitayaService talks to): keeps players, economy, mail,
// friends, ranks, check-in, invite codes, buckets, notices and activities in memory and answers plain JSON requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PitayaServer
{
    /// <summary>
    /// One request in, one answer out: {"api":..,"uid":..,"args":{..}} -> {"status":..,"content":..}.
    /// </summary>
    public interface IPitayaTransport
    {
        string Handle(string requestJson);
    }

    public class LocalPitayaServer : IPitayaTransport
    {
        public const int MaxInvited = 50;

        public static readonly LocalPitayaServer Shared = new LocalPitayaServer();

        class Player
        {
            public string uid;
            public string code;
            public string name = "";
            public string avatar = "0";
            public string banner = "";
            public string fbId = "";
            public int totalStars;
            public int levels;
            public int currentLevel;
            public int recieveHeart;
            public int eventLevels;
            public string invitedBy;
            public Dictionary<int, int> scores = new Dictionary<int, int>();
            public HashSet<string> friends = new HashSet<string>();
            public List<JsonObject> mails = new List<JsonObject>();
            public List<JsonObject> economy = new List<JsonObject>();
            public List<string> checkIns = new List<string>();
            public List<string> eventCheckIns = new List<string>();
            public string lastLoginDay;
            public int loginDays;
            public Dictionary<string, JsonNode> buckets = new Dictionary<string, JsonNode>();
            public string socialId;
        }

        readonly object _lock = new object();
        readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
        readonly Dictionary<string, string> _socialIds = new Dictionary<string, string>();
        int _nextId = 1;
        int _nextMail = 1;

        public JsonArray notices = new JsonArray();
        public JsonArray activities = new JsonArray();
        public List<JsonObject> logs = new List<JsonObject>();

        /// <summary>
        /// While set, the server is down for maintenance: every request is answered 10001.
        /// </summary>
        public bool maintenance;

        /// <summary>
        /// Serves the same requests over HTTP POST at prefix (e.g. "http://127.0.0.1:8391/").
        /// </summary>
        public HttpListener Listen(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(Handle(body));
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        public string Handle(string requestJson)
        {
            JsonObject request;
            try
            {
                request = JsonNode.Parse(requestJson) as JsonObject;
            }
            catch (Exception)
            {
                request = null;
            }
            if (request == null)
                return Answer(400, null).ToJsonString();
            string api = Str(request, "api");
            string uid = Str(request, "uid");
            JsonObject args = request["args"] as JsonObject ?? new JsonObject();
            lock (_lock)
            {
                if (maintenance)
                    return Answer(10001, null).ToJsonString();
                return Dispatch(api, uid, args).ToJsonString();
            }
        }

        JsonObject Dispatch(string api, string uid, JsonObject args)
        {
            if (api == "user/login")
                return Login(uid);
            if (api == "server/date")
                return Answer(200, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            if (api == "notice/list")
                return Answer(200, notices.DeepClone());
            if (api == "activity/list" || api == "activity/switch")
                return Answer(200, activities.DeepClone());
            if (api == "log/push")
            {
                logs.Add(args);
                return Answer(200, null);
            }
            if (api == "receipt/validate")
                // No store is reachable to verify a receipt, so every purchase is refused as invalid.
                return Answer(405, "invalid");

            Player me;
            if (string.IsNullOrEmpty(uid) || !_players.TryGetValue(uid, out me))
                return Answer(401, "unknown user");

            switch (api)
            {
                case "ping":
                    return Answer(200, null);
                case "player/sync":
                    me.name = Str(args, "name");
                    me.avatar = Str(args, "avatar");
                    me.banner = Str(args, "banner");
                    me.totalStars = Int(args, "totalstars");
                    me.levels = Int(args, "levels");
                    me.currentLevel = Int(args, "current_level");
                    me.recieveHeart = Int(args, "recieve_heart");
                    me.eventLevels = Int(args, "event_levels");
                    int score = Int(args, "level_score");
                    int old;
                    if (!me.scores.TryGetValue(me.currentLevel, out old) || score > old)
                        me.scores[me.currentLevel] = score;
                    return Answer(200, null);
                case "economy/sync":
                    me.economy.Add(args);
                    return Answer(200, null);
                case "rank/list":
                    return RankList(me, args);
                case "friend/list":
                    return FriendList(me, Int(args, "type"));
                case "friend/fbsync":
                    foreach (string fb in Split(Str(args, "fbids")))
                        foreach (Player p in _players.Values.Where(p => p.fbId == fb && p != me))
                            MakeFriends(me, p);
                    return Answer(200, null);
                case "fb/bind":
                    me.fbId = Str(args, "fb_id");
                    return Answer(200, me.uid);
                case "invite/code":
                    JsonObject codeAnswer = Answer(200, me.code);
                    codeAnswer["code"] = me.code;
                    return codeAnswer;
                case "invite/count":
                    JsonObject countAnswer = Answer(200, null);
                    countAnswer["count"] = _players.Values.Count(p => p.invitedBy == me.uid);
                    return countAnswer;
                case "friend/addByCode":
                    return AddByCode(me, Str(args, "code"));
                case "friend/search":
                    Player found = _players.Values.FirstOrDefault(p => p.code == Str(args, "code"));
                    return found == null ? Answer(404, null) : Answer(200, Info(found));
                case "friend/addById":
                case "friend/request":
                case "friend/accept":
                    Player other;
                    if (!_players.TryGetValue(Str(args, "fid"), out other) || other == me)
                        return Answer(404, null);
                    MakeFriends(me, other);
                    return Answer(200, null);
                case "friend/delete":
                    foreach (string fid in Split(Str(args, "fids")))
                    {
                        me.friends.Remove(fid);
                        Player f;
                        if (_players.TryGetValue(fid, out f))
                            f.friends.Remove(me.uid);
                    }
                    return Answer(200, null);
                case "level/score":
                    return LevelScore(me, Int(args, "level"), Int(args, "count"));
                case "mail/send":
                    return SendMail(me, Str(args, "type"), Split(Str(args, "fids")), Int(args, "num"));
                case "mail/receive":
                    var mids = new HashSet<string>(Split(Str(args, "mids")));
                    var taken = new JsonArray();
                    foreach (JsonObject mail in me.mails.Where(m => mids.Contains(Str(m, "mid"))).ToList())
                    {
                        me.mails.Remove(mail);
                        taken.Add(mail);
                    }
                    return Answer(200, taken);
                case "mail/list":
                    return Answer(200, new JsonArray(me.mails.Select(m => m.DeepClone()).ToArray()));
                case "mail/count":
                    return Answer(200, me.mails.Count);
                case "checkin/get":
                    // The days checked in so far; checkin/do records today.
                    return Answer(200, new JsonArray(me.checkIns.Select(d => (JsonNode)d).ToArray()));
                case "checkin/do":
                    RecordDay(me.checkIns, args);
                    return Answer(200, new JsonArray(me.checkIns.Select(d => (JsonNode)d).ToArray()));
                case "checkin/event":
                    return Answer(RecordDay(me.eventCheckIns, args) ? 200 : 201, me.eventCheckIns.Count);
                case "checkin/all":
                    return CheckAll(me);
                case "bucket/write":
                    me.buckets[Bucket(args)] = args["data"] == null ? null : args["data"].DeepClone();
                    return Answer(200, null);
                case "bucket/read":
                    JsonNode stored;
                    me.buckets.TryGetValue(Bucket(args), out stored);
                    // A bucket never written reads as no content.
                    return Answer(200, stored == null ? null : stored.DeepClone());
                case "social/put":
                    return PutSocial(me, Str(args, "social_id"));
                case "social/get":
                    string bound;
                    return _socialIds.TryGetValue(Str(args, "social_id"), out bound) ? Answer(200, bound) : Answer(404, null);
            }
            return Answer(404, "unknown api " + api);
        }

        JsonObject Login(string uid)
        {
            Player me;
            if (string.IsNullOrEmpty(uid) || !_players.TryGetValue(uid, out me))
            {
                int n = _nextId++;
                me = new Player { uid = "u" + n.ToString("D6"), code = (100000 + n * 7919 % 900000).ToString() };
                _players[me.uid] = me;
            }
            var content = new JsonObject();
            content["user_id"] = me.uid;
            return Answer(200, content);
        }

        // The ranking of the player and all the friends (the client pages the list itself); the request brings the
        // player's own name, avatar, stars and banner, and the player's row is marked is_local.
        JsonObject RankList(Player me, JsonObject args)
        {
            me.name = Str(args, "name");
            me.avatar = Str(args, "avatar");
            me.totalStars = Int(args, "stars");
            me.banner = Str(args, "banner");
            var list = new JsonArray();
            var circle = me.friends.Select(f => _players[f]).Concat(new[] { me });
            foreach (Player p in circle.OrderByDescending(p => p.totalStars).ThenBy(p => p.uid))
            {
                JsonObject info = Info(p);
                info["is_local"] = p == me;
                list.Add(info);
            }
            return Answer(200, list);
        }

        JsonObject FriendList(Player me, int type)
        {
            // FriendType: 0 all, 1 invited by me, 2 facebook friends, 3 in-game friends.
            IEnumerable<Player> friends = me.friends.Select(f => _players[f]);
            if (type == 1)
                friends = _players.Values.Where(p => p.invitedBy == me.uid);
            else if (type == 2)
                friends = friends.Where(p => !string.IsNullOrEmpty(p.fbId));
            else if (type == 3)
                friends = friends.Where(p => string.IsNullOrEmpty(p.fbId));
            return Answer(200, new JsonArray(friends.Select(p => (JsonNode)Info(p)).ToArray()));
        }

        JsonObject AddByCode(Player me, string code)
        {
            Player inviter = _players.Values.FirstOrDefault(p => p.code == code);
            if (inviter == null)
                return Answer(404, null);
            if (inviter == me)
                return Answer(408, null);
            if (me.invitedBy != null)
                return Answer(206, null);
            if (_players.Values.Count(p => p.invitedBy == inviter.uid) >= MaxInvited)
                return Answer(409, null);
            me.invitedBy = inviter.uid;
            MakeFriends(me, inviter);
            return Answer(200, null);
        }

        JsonObject LevelScore(Player me, int level, int count)
        {
            var list = new JsonArray();
            var circle = me.friends.Select(f => _players[f]).Concat(new[] { me });
            foreach (Player p in circle.Where(p => p.scores.ContainsKey(level)).OrderByDescending(p => p.scores[level]).Take(Math.Max(1, count)))
            {
                JsonObject info = Info(p);
                info["score"] = p.scores[level];
                list.Add(info);
            }
            return Answer(200, list);
        }

        JsonObject SendMail(Player me, string type, IEnumerable<string> fids, int num)
        {
            int sent = 0;
            foreach (string fid in fids)
            {
                Player to;
                if (!_players.TryGetValue(fid, out to))
                    continue;
                var mail = new JsonObject();
                mail["mid"] = "m" + _nextMail++;
                mail["type"] = type;
                mail["sender"] = me.uid;
                mail["name"] = me.name;
                mail["avatar"] = me.avatar;
                mail["num"] = num;
                mail["opened"] = false;
                mail["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                to.mails.Add(mail);
                sent++;
            }
            return Answer(sent > 0 ? 200 : 404, sent);
        }

        JsonObject CheckAll(Player me)
        {
            string today = Today();
            if (me.lastLoginDay == today)
                return Answer(201, me.loginDays);
            string yesterday = DateTime.Now.AddHours(-3).AddDays(-1).ToString("yyyyMMdd");
            me.loginDays = me.lastLoginDay == yesterday ? me.loginDays + 1 : 1;
            me.lastLoginDay = today;
            return Answer(200, me.loginDays);
        }

        JsonObject PutSocial(Player me, string socialId)
        {
            string owner;
            if (_socialIds.TryGetValue(socialId, out owner) && owner != me.uid)
            {
                // The social id belongs to another account: hand back that account and its save data.
                var content = new JsonObject();
                content["user_id"] = owner;
                content["has_social_id"] = !string.IsNullOrEmpty(me.socialId);
                JsonNode saved;
                _players[owner].buckets.TryGetValue("userData", out saved);
                content["data"] = saved == null ? null : saved.DeepClone();
                return Answer(409, content);
            }
            if (!string.IsNullOrEmpty(me.socialId) && me.socialId != socialId)
                return Answer(410, null);
            me.socialId = socialId;
            _socialIds[socialId] = me.uid;
            return Answer(200, me.uid);
        }

        /// <summary>
        /// Adds today (the game's day starts at 03:00) when it lies in the optional start..end
        /// window; true when it was not there yet.
        /// </summary>
        static bool RecordDay(List<string> days, JsonObject args)
        {
            string today = Today();
            string start = Str(args, "start");
            string end = Str(args, "end");
            if (!string.IsNullOrEmpty(start) && string.CompareOrdinal(today, start) < 0)
                return false;
            if (!string.IsNullOrEmpty(end) && string.CompareOrdinal(today, end) > 0)
                return false;
            if (days.Contains(today))
                return false;
            days.Add(today);
            return true;
        }

        static string Bucket(JsonObject args)
        {
            string name = Str(args, "bucket");
            return string.IsNullOrEmpty(name) ? "userData" : name;
        }

        static string Today()
        {
            return DateTime.Now.AddHours(-3).ToString("yyyyMMdd");
        }

        static void MakeFriends(Player a, Player b)
        {
            a.friends.Add(b.uid);
            b.friends.Add(a.uid);
        }

        static JsonObject Info(Player p)
        {
            var info = new JsonObject();
            info["uid"] = p.uid;
            info["fb_id"] = p.fbId;
            info["name"] = p.name;
            info["avatar"] = p.avatar;
            info["banner"] = p.banner;
            info["level"] = p.currentLevel;
            info["levels"] = p.levels;
            info["stars"] = p.totalStars;
            info["recieve_heart"] = p.recieveHeart;
            return info;
        }

        static JsonObject Answer(int status, JsonNode content)
        {
            var answer = new JsonObject();
            answer["status"] = status;
            answer["content"] = content;
            return answer;
        }

        static IEnumerable<string> Split(string list)
        {
            return (list ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
        }

        static string Str(JsonObject obj, string key)
        {
            JsonNode node = obj[key];
            return node == null ? "" : node.ToString();
        }

        static int Int(JsonObject obj, string key)
        {
            int value;
            return int.TryParse(Str(obj, key), out value) ? value : 0;
        }
    }
}
