/*
 * Signs requests and checks signed responses with the user's password as the HMAC-SHA256 key
 * (signatures are Base64). A signed request gets the headers X-SBS-USER-ID, X-SBS-DEVICE-ID,
 * X-SBS-DATE and X-SBS-SIGNATURE; the signed text is, one per line:
 *   METHOD, path, sbs id, user id, device id, date, body (empty when none).
 * The server signs its answer over, one per line:
 *   the request's signature, the status code as a number, its X-SBS-DATE header, the body
 * and sends it back in X-SBS-SIGNATURE, which SbsNetworking compares.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Alsanor.Services.Core.Network
{
    public static class SbsSigningHandler
    {
        public const string HEADER_USER_ID = "X-SBS-USER-ID";
        public const string HEADER_DEVICE_ID = "X-SBS-DEVICE-ID";
        public const string HEADER_DATE = "X-SBS-DATE";
        public const string HEADER_SIGNATURE = "X-SBS-SIGNATURE";

        public static void SignRequest(SbsRequest request, string sbsId)
        {
            var userContext = request.UserContext;
            var date = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            request.Headers[HEADER_USER_ID] = userContext.user_id;
            request.Headers[HEADER_DEVICE_ID] = userContext.device_id;
            request.Headers[HEADER_DATE] = date;

            var signedString = string.Join("\n", request.Method.ToString(), request.Path, sbsId,
                userContext.user_id, userContext.device_id, date, request.Body ?? "");
            request.Signature = BuildSignature(userContext.password, signedString);
            request.Headers[HEADER_SIGNATURE] = request.Signature;
        }

        public static string BuildSignedResponseString(SbsResponse response, string requestSignature)
        {
            return string.Join("\n", requestSignature, ((int) response.StatusCode).ToString(CultureInfo.InvariantCulture),
                response.Timestamp ?? "", response.BodyString ?? "");
        }

        public static string BuildSignature(string key, string data)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }
    }
}
