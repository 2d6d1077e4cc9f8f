/*
 * Turns a service request into an HttpWebRequest in one of two modes, and turns the
 * HttpWebResponse back into a service response. In direct mode it builds the URL from the
 * request's protocol, host and path, maps its ETag to a conditional header, copies its headers and
 * writes its body. In proxy mode it wraps the path, method, headers and body in one JSON object
 * and posts that to a fixed endpoint, whose reply is JSON holding the real status, body and
 * headers. Each builder writes the body before returning. A direct request's response goes through
 * BuildSbsResponse and a proxy request's response through BuildProxyResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Alsanor.Foundation.Json;

namespace Alsanor.Services.Core.Network
{
    public class SbsToHttpAdapter
    {
        private const string PROXY_URL = "http://proxy.example/proxy";
        private const string PROXY_METHOD = "POST";

        /// <summary>
        /// These are the response header names for the signature config, algorithm, timestamp and
        /// signature; the proxy path reads only the config and algorithm.
        /// </summary>
        private const string HEADER_SIGNATURE_CONFIG = "X-SBS-Config-Signature";
        private const string HEADER_SIGNATURE_ALGO = "X-SBS-Config-Signature-Algo";
        private const string HEADER_TIMESTAMP = "X-SBS-DATE";
        private const string HEADER_SIGNATURE = "X-SBS-SIGNATURE";
        public HttpWebRequest BuildHttpRequest(SbsRequest sbsRequest)
        {
            HttpWebRequest httpRequest = WebRequest.Create(BuildRequestUrl(sbsRequest)) as HttpWebRequest;
            httpRequest.Method = sbsRequest.Method.ToString();
            // With Expect100Continue off, the body is sent at once instead of after an interim 100
            // reply from the server.
            httpRequest.ServicePoint.Expect100Continue = false;
            // Timeout is in milliseconds, so a request asking for 30 seconds gets 30000.
            httpRequest.Timeout = sbsRequest.TimeoutInSeconds * 1000;

            // The ETag and headers must come before the body, because AddBody opens the request
            // stream and headers cannot change after that.
            httpRequest = AddEtag(sbsRequest, httpRequest);
            httpRequest = AddHeaders(sbsRequest, httpRequest);
            httpRequest = AddBody(sbsRequest, httpRequest);

            return httpRequest;
        }

        public HttpWebRequest BuildProxyRequest(SbsRequest sbsRequest)
        {
            Dictionary<string, object> jsonRequest = new Dictionary<string, object>();

            //normalize etags to header
            string etag = sbsRequest.ETag;
            // The ETag becomes If-None-Match on GET and If-Match on PUT, and other methods send no
            // condition; this writes into the caller's request, so its Headers and Body are
            // altered after the call.
            if (etag != null)
            {
                if (sbsRequest.Method == HttpMethod.GET) { sbsRequest.Headers["If-None-Match"] = etag; }
                else if(sbsRequest.Method == HttpMethod.PUT) { sbsRequest.Headers["If-Match"] = etag; }
            }

            // Workaround for empty PUT requests
            sbsRequest.Body = sbsRequest.Body ?? "{}";

            // The proxy takes these four keys: headers as a nested object and the payload as a
            // string that is never null here.
            jsonRequest["path"] = sbsRequest.Path;
            jsonRequest["method"] = sbsRequest.Method.ToString();
            jsonRequest["headers"] = sbsRequest.Headers;
            jsonRequest["payload"] = sbsRequest.Body;

            string jsonRequestBody = JSON.Serialize(jsonRequest);

            // Every proxy call is a POST to one fixed URL, and the real target path travels inside
            // the JSON.
            HttpWebRequest httpRequest = WebRequest.Create(PROXY_URL) as HttpWebRequest;

            httpRequest.Method = PROXY_METHOD;
            httpRequest.ServicePoint.Expect100Continue = false;
            httpRequest.Timeout = sbsRequest.TimeoutInSeconds * 1000;
            httpRequest.ContentType = "application/json";

            // Writing opens the request stream, so all headers must already be set above.
            using (var streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
            {
                streamWriter.Write(jsonRequestBody);
            }

            return httpRequest;
        }
        
        public SbsResponse BuildSbsResponse(HttpWebResponse httpResponse)
        {
            string body = GetBody(httpResponse);

            HttpStatusCode statusCode = httpResponse.StatusCode;

            return new SbsResponse(body, statusCode)
            {
                ETag = httpResponse.Headers[HttpResponseHeader.ETag],
                Signature = httpResponse.Headers[HEADER_SIGNATURE],
                SignatureConfig = httpResponse.Headers[HEADER_SIGNATURE_CONFIG],
                SignatureAlgo = httpResponse.Headers[HEADER_SIGNATURE_ALGO],
                Timestamp = httpResponse.Headers[HEADER_TIMESTAMP]
            };
        }

        public SbsResponse BuildProxyResponse(HttpWebResponse httpResponse)
        {
            SbsResponse sbsResponse = null;
            string body = null; 

            // The reply is a JSON object: "status" holds the inner status code, "body" the inner
            // payload and "headers" the inner response headers.
            IDictionary<string, JSONNode> jsonResponse = (IDictionary<string, JSONNode>)(object)JSON.Deserialize(GetBody(httpResponse));

            int statusCode = 0; //0 is considered invalid.
            // If the status text is not an integer, TryParse leaves 0, which is cast to an
            // HttpStatusCode with no named value.
            int.TryParse(jsonResponse["status"].ToString(), out statusCode);

            if (jsonResponse.ContainsKey("body"))
            {
                // The body arrives as parsed JSON and is serialized back to text, so callers get a
                // string as in the direct path; without a "body" key it stays null.
                body = JSON.Serialize(jsonResponse["body"]);
            }

            sbsResponse = new SbsResponse(body, (HttpStatusCode) statusCode);

            if (jsonResponse.ContainsKey("headers"))
            {
                // Only the ETag, signature config and algorithm are read here, so Signature and
                // Timestamp stay unset on proxy responses.
                IDictionary headers = (IDictionary)(object)jsonResponse["headers"];

                if (headers.Contains("ETag"))
                {
                    sbsResponse.ETag = headers["ETag"].ToString();
                }

                if(headers.Contains(HEADER_SIGNATURE_CONFIG))
                {
                    sbsResponse.SignatureConfig = headers[HEADER_SIGNATURE_CONFIG].ToString();
                }
                if (headers.Contains(HEADER_SIGNATURE_ALGO))
                {
                    sbsResponse.SignatureAlgo = headers[HEADER_SIGNATURE_ALGO].ToString();
                }
            }

            return sbsResponse;
        }

        private HttpWebRequest AddEtag(SbsRequest sbsRequest, HttpWebRequest httpRequest)
        {
            string etag = sbsRequest.ETag;
            if (etag != null)
            {
                // This compares against the Method string already set in BuildHttpRequest, so
                // AddEtag must run after Method is assigned.
                if (httpRequest.Method == HttpMethod.GET.ToString())
                {
                    httpRequest.Headers.Add(HttpRequestHeader.IfNoneMatch, etag);
                }
                else if (httpRequest.Method == HttpMethod.PUT.ToString())
                {
                    httpRequest.Headers.Add(HttpRequestHeader.IfMatch, etag);
                }
            }

            return httpRequest;
        }

        private HttpWebRequest AddHeaders(SbsRequest sbsRequest, HttpWebRequest httpRequest)
        {
            foreach (KeyValuePair<string, string> header in sbsRequest.Headers)
            {
                // Each pair is joined as "Name:Value", a header line the collection parses itself.
                httpRequest.Headers.Add(string.Format("{0}:{1}", header.Key, header.Value));
            }

            return httpRequest;
        }

        private HttpWebRequest AddBody(SbsRequest sbsRequest, HttpWebRequest httpRequest)
        {
            // A null or empty body writes nothing and sets no content type, while the proxy path
            // substitutes "{}".
            if (!string.IsNullOrEmpty(sbsRequest.Body))
            {
                httpRequest.ContentType = "application/json";
                using (var streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
                {
                    streamWriter.Write(sbsRequest.Body);
                }
            }

            return httpRequest;
        }

        private string GetBody(HttpWebResponse httpResponse)
        {
            string body = null;

            // Disposing the reader also closes the response stream, so a response's body can be
            // read only once.
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                body = streamReader.ReadToEnd();
            }

            return body;
        }

        public string BuildRequestUrl(SbsRequest request)
        {
            // The parts are joined with no separator, so Path must start with "/" and Protocol
            // must not include "://".
            return string.Format("{0}://{1}{2}", request.Protocol, request.Host, request.Path);
        }
    }
}
