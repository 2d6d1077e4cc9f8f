/*
 * Sends requests to the game server and returns checked responses. SendRequest checks credentials,
 * then NormalizeRequest fills in the ID header, the signature and the stored ETag on the request
 * in place. It then calls Send repeatedly while the server answers 500 or 503, and records the
 * server time of the final response. Send checks the response signature against the request's
 * signature, caches successful responses, and turns 412/428/304 error responses into ETag updates
 * or cached bodies. The RequestCache holds ETags and bodies that are shared across calls.
 */
namespace Alsanor.Services.Core.Network {
	using System;
	using System.Linq;
	using System.Text;
	using System.Net;
	using System.IO;

	using CoreServices.Utilities.RequestCache;

	using Alsanor.Services.Core.Network.SSL;
	using Alsanor.Services.Core.Exceptions;
	using Alsanor.Services.Extensions;

	using Authentication;

	using Alsanor.ThreadSafe;
	using Alsanor.DeviceInfo;

    public class SbsNetworking
    {
        public static string REQUEST_HOST_DEFAULT = "api.sbs.example";
        public static string REQUEST_PROTOCOL_DEFAULT = "https";
        public const int MAX_RETRIES = 3;
        public const int RETRY_REQUEST_TIMEOUT = 1;
        public const int REQUEST_TIMEOUT_DEFAULT = 60;
        private static readonly string CACHE_DB_FILE = "wdkcache.3.db";

        public readonly RequestCache RequestCache;
        public SbsToHttpAdapter HttpAdapter { get; private set; }
        public DateTime LastResponseTimestamp { get; private set; }
        public DateTime LastResponseDeviceTimeUtc { get; private set; }
        public long LastResponseBootTime { get; private set; }
        public SbsRequestFactory RequestFactory { get; private set; }
        private string SbsId;

        public SbsNetworking(string sbsId, RequestCache requestCache = null)
		{
			SbsId = sbsId;
			HttpAdapter = new SbsToHttpAdapter();
			RequestFactory = new SbsRequestFactory();
            LastResponseTimestamp = DateTime.MinValue;
            LastResponseDeviceTimeUtc = DateTime.MinValue;
            LastResponseBootTime = 0;
            // With no cache supplied, responses and ETags are kept in a local SQLite file.
            RequestCache = requestCache ?? new RequestCache(new SQLiteStorageStrategy(CACHE_DB_FILE));
			Proxy.SetGlobalDefaultProxy();
			var certificateValidator = new SbsCertificateValidator();
			// ServicePointManager is process-wide, so this callback applies to every
			// HttpWebRequest in the app, and the most recently constructed instance replaces any
			// earlier one.
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificateValidator.IsCertificateValid(certificate);
		}


		/// <param name="sbsRequest">Sbs request.</param>
		public virtual SbsResponse SendRequest(SbsRequest sbsRequest)
		{
			// Signing uses the user context's password, so the check must happen before
			// NormalizeRequest signs the request.
			if (sbsRequest.UseSignature && UserContextIsInvalid(sbsRequest.UserContext))
				throw new SbsCredentialsNotProvidedException("All SBS credentials must be set before attempting to sign a request - do you need to authenticate?");

			// This must run before sending, because Send compares the response against the
			// sbsRequest.Signature that is set here.
			NormalizeRequest(sbsRequest);

			SbsResponse responseOuter = null;

			var retryCount = 0;

			SbsResponse response;
			// ShouldRetry receives the number of retries already made. The first send passes 0,
			// and retries continue while that count is below 4. This gives at most 5 sends, with
			// no delay between them.
			do
			{
				responseOuter = Send(sbsRequest);
				response = responseOuter;
				retryCount++;
			} while(ShouldRetry(response, retryCount - 1));

			if (responseOuter == null)
				throw new SbsNetworkingRequestFailedException("Could not create SbsResponse");

			ProcessResponseTimestamp(responseOuter);
			return responseOuter;
		}

        protected virtual void ProcessResponseTimestamp(SbsResponse response)
        {
            // Update `LastResponseTimestamp` if `response.Timestamp` is more recent.
            if (!string.IsNullOrEmpty(response.Timestamp))
            {
                // DateTime.Parse uses the current culture and throws FormatException on bad input,
                // which is not wrapped. A time with no zone is treated as local before it is
                // converted to UTC.
                var responseDateTime = DateTime.Parse(response.Timestamp).ToUniversalTime();
                // The recorded time only moves forward. The device clock and boot time are
                // captured together with it so the three stay paired.
                if (LastResponseTimestamp < responseDateTime)
                {
                    LastResponseTimestamp = responseDateTime;
                    LastResponseDeviceTimeUtc = Time.UtcNow();
                    LastResponseBootTime = BootTime.GetBootTime();
                }
            }
        }

		private bool ShouldRetry(SbsResponse sbsResponse, int numberRetries)
		{
			// A null response is never retried, and only status codes 500 and 503 cause a retry.
			return sbsResponse != null &&
				   sbsResponse.StatusCode.In(500, 503) &&
				   numberRetries < MAX_RETRIES + 1;
		}

		private bool UserContextIsInvalid(UserContext userContext)
		{
			// Only null fields fail this check; empty strings pass.
			return userContext == null ||
				   userContext.device_id == null ||
				   userContext.password == null ||
				   userContext.user_id == null;
		}

		private SbsResponse Send(SbsRequest sbsRequest)
		{
			SbsResponse sbsResponse = null;

			try
			{
				// HttpWebRequest.GetResponse throws WebException for error statuses, including
				// 304, so this path sees only non-error responses.
				sbsResponse = HttpAdapter.BuildSbsResponse(SendSbsRequest(sbsRequest));

				if (sbsRequest.UseSignature && !string.IsNullOrEmpty(sbsRequest.Signature))
				{
					var signedResponseString = SbsSigningHandler.BuildSignedResponseString(sbsResponse, sbsRequest.Signature);
					var signedResponse = SbsSigningHandler.BuildSignature(sbsRequest.UserContext.password, signedResponseString);

					// A missing or mismatched signature throws here. The general catch below
					// rewraps it, so callers receive SbsNetworkingRequestFailedException with only
					// the message.
					if (string.IsNullOrEmpty(sbsResponse.Signature) || sbsResponse.Signature != signedResponse)
						throw new SbsInvalidSignatureException(HttpAdapter.BuildRequestUrl(sbsRequest), sbsRequest.Body, sbsRequest.Signature);
				}

				// Only responses that passed the signature check reach the cache.
				RequestCache.Cache(sbsRequest, sbsResponse);
			}
			catch (WebException e)
			{
				// Error responses carrying an HTTP response are returned without signature checks
				// or caching, which lets SendRequest retry 500 and 503.
				var httpWebResponse = e.Response as HttpWebResponse;

				if (httpWebResponse != null)
				{
					sbsResponse = HttpAdapter.BuildSbsResponse(httpWebResponse);

					if (sbsRequest.Method == SbsHttpMethod.Put && (httpWebResponse.StatusCode.Is(428) || httpWebResponse.StatusCode.Is(412)))
					{
						// For a PUT rejected with 412 or 428, the server's ETag is stored, so the
						// next PUT to this path picks it up in NormalizeRequest.
						RequestCache.SetEtag(sbsRequest, sbsResponse);
					}
					else if (httpWebResponse.StatusCode.Is(304))
					{
						// On 304 the cached body for the path is used; StatusCode stays 304.
						sbsResponse.BodyString = RequestCache.GetResource(sbsRequest.Path);
					}
				}
				else
				{
					// With no HTTP response (for example a timeout or connection failure), the
					// request fails at once and is never retried.
					throw new SbsNetworkingRequestFailedException(e.Message);
				}
			}
			catch (Exception e)
			{
				throw new SbsNetworkingRequestFailedException(e.Message);
			}

			LogResponse(sbsResponse);
			return sbsResponse;
		}

        protected virtual HttpWebResponse SendSbsRequest(SbsRequest sbsRequest)
        {
            var request = HttpAdapter.BuildHttpRequest(sbsRequest);
            LogRequest(sbsRequest);
            // Returns null if the response is not an HttpWebResponse.
            return request.GetResponse() as HttpWebResponse;
        }

		private void LogRequest(SbsRequest sbsRequest)
		{
			// The entry is built only when Debug-level logging is enabled, but it is written at
			// Info level.
			if (TorreDor.Log.MinSeverity <= Alsanor.Foundation.Tools.SeverityId.Debug)
			{
				var sb = new StringBuilder();
				sb.AppendLine("SBS Request: " + sbsRequest.Method + " " +
                    string.Format("{0}://{1}{2}", sbsRequest.Protocol, sbsRequest.Host, sbsRequest.Path));

                sb.AppendLine("Headers: ");
                foreach (var header in sbsRequest.Headers)
                {
                    sb.AppendLine(string.Format("{0}: {1}", header.Key, header.Value));
                }

				sb.Append("Body: ");
				sb.AppendLine(string.IsNullOrEmpty(sbsRequest.Body) ? "<EMPTY BODY>" : ("\n" + sbsRequest.Body));

				TorreDor.Log.Info(sb.ToString());
			}
		}

		private void LogResponse(SbsResponse sbsResponse)
		{
			if (TorreDor.Log.MinSeverity <= Alsanor.Foundation.Tools.SeverityId.Debug)
			{
				var sb = new StringBuilder();
				// Prints both the number and the enum name, e.g. "500 InternalServerError".
				sb.AppendLine("SBS Response: " + (int)sbsResponse.StatusCode + " " + sbsResponse.StatusCode);
				sb.AppendLine("Etag: " + (string.IsNullOrEmpty(sbsResponse.ETag) ? "<none>" : sbsResponse.ETag));
				sb.Append("Body: ");
				sb.AppendLine(string.IsNullOrEmpty(sbsResponse.BodyString) ? "<EMPTY BODY>" : ("\n" + sbsResponse.BodyString));
				TorreDor.Log.Info(sb.ToString());
			}
		}

        private SbsRequest NormalizeRequest(SbsRequest sbsRequest)
        {
            // Add sbs headers if required
            if (!sbsRequest.Headers.ContainsKey("X-SBS-ID") && sbsRequest.UserContext != null)
                sbsRequest.Headers.Add("X-SBS-ID", SbsId);

            // Sign request (modifies sbsRequest.Signature value)
            if (sbsRequest.UseSignature)
                SbsSigningHandler.SignRequest(sbsRequest, SbsId);

            // Adds the stored etag if no other is specified
            var storedEtag = RequestCache.GetEtagForPath(sbsRequest.Path);
            // An ETag set explicitly by the caller takes precedence over the one stored for the
            // path.
            if (storedEtag != null && sbsRequest.ETag == null)
                sbsRequest.ETag = storedEtag;

            return sbsRequest;
        }
	}
}
