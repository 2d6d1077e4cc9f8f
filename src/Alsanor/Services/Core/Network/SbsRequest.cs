/*
 * One request to the game server: method, protocol, host and path, headers, JSON body and the
 * ETag to send as a condition. A signed request carries the user context whose password keys the
 * signature; SbsNetworking fills in Signature (and the signing headers) before sending.
 */
using System.Collections.Generic;
using Alsanor.Services.Authentication;

namespace Alsanor.Services.Core.Network
{
    public class SbsRequest
    {
        public HttpMethod Method { get; set; }
        public string Protocol { get; set; }
        public string Host { get; set; }
        public string Path { get; set; }
        public Dictionary<string, string> Headers { get; private set; }
        public string Body { get; set; }
        public string ETag { get; set; }
        public int TimeoutInSeconds { get; set; }
        public bool UseSignature { get; set; }
        public string Signature { get; set; }
        public UserContext UserContext { get; set; }

        public SbsRequest(HttpMethod method, string path)
        {
            Method = method;
            Path = path;
            Protocol = SbsNetworking.REQUEST_PROTOCOL_DEFAULT;
            Host = SbsNetworking.REQUEST_HOST_DEFAULT;
            Headers = new Dictionary<string, string>();
            TimeoutInSeconds = SbsNetworking.REQUEST_TIMEOUT_DEFAULT;
        }
    }
}
