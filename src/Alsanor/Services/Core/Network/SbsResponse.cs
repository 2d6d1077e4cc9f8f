/*
 * A server answer: status code and body text, plus the ETag, the response signature, the config
 * signature and its algorithm, and the server time taken from the response headers.
 */
using System.Net;

namespace Alsanor.Services.Core.Network
{
    public class SbsResponse
    {
        public HttpStatusCode StatusCode { get; private set; }
        public string BodyString { get; set; }
        public string ETag { get; set; }
        public string Signature { get; set; }
        public string SignatureConfig { get; set; }
        public string SignatureAlgo { get; set; }
        public string Timestamp { get; set; }

        public SbsResponse(string body, HttpStatusCode statusCode)
        {
            BodyString = body;
            StatusCode = statusCode;
        }
    }
}
