// Stands in for the analytics servers the game reports to: EvleRix.Data's logging server (data.analytics.example and
// data-dev.analytics.example: /v3/{app key}/time answers the server time, /v3/{app key}/log takes the XXTEA-encrypted
// event batches) and the tracking collector (tracking.example) that Alsanor.Tracking posts each event to. It keeps the
// events it took in memory, in the order they came.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace AnalyticsServer
{
    public class LocalAnalyticsServer
    {
        public static readonly LocalAnalyticsServer Shared = new LocalAnalyticsServer();

        private static readonly string[] hosts = { "data.analytics.example", "data-dev.analytics.example", "tracking.example" };

        // The app registered with the logging server: its key and the secret its batches are encrypted with.
        private readonly Dictionary<string, string> secrets = new Dictionary<string, string> { { "PITAYA_DATA_APP_KEY", "PITAYA_DATA_APP_SECRET" } };

        private readonly List<JsonNode> logEvents = new List<JsonNode>();
        private readonly List<JsonNode> trackingEvents = new List<JsonNode>();

        public bool Serves(Uri url)
        {
            return Array.IndexOf(hosts, url.Host) >= 0;
        }

        // The logging server's events as sent, each {"tag":..,"log":{..}}.
        public JsonNode[] LogEvents()
        {
            lock (logEvents)
            {
                return logEvents.ToArray();
            }
        }

        // The tracking events as posted, each {"event":..,"data":{..}}.
        public JsonNode[] TrackingEvents()
        {
            lock (trackingEvents)
            {
                return trackingEvents.ToArray();
            }
        }

        // One request in, its JSON answer out ({"code":..} and, for the time, {"data":{"timestamp":..}}).
        public string Handle(Uri url, string body)
        {
            if (url.Host == "tracking.example")
            {
                lock (trackingEvents)
                {
                    trackingEvents.Add(JsonNode.Parse(body));
                }
                return "{\"code\":200}";
            }
            string[] path = url.AbsolutePath.Trim('/').Split('/');
            string secret;
            if (path.Length != 3 || path[0] != "v3" || !secrets.TryGetValue(path[1], out secret) || path[2] != "time" && path[2] != "log")
            {
                return "{\"code\":404,\"msg\":\"unknown app\"}";
            }
            if (path[2] == "time")
            {
                return "{\"code\":200,\"data\":{\"timestamp\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}}";
            }
            JsonNode batch = JsonNode.Parse(Xxtea.XXTEA.DecryptBase64StringToString((string)JsonNode.Parse(body)["encrypt"], secret));
            lock (logEvents)
            {
                foreach (JsonNode e in batch["events"].AsArray())
                {
                    logEvents.Add(e.DeepClone());
                }
            }
            return "{\"code\":200}";
        }
    }
}
