/*
 * Builds the requests the services send. Paths (ids are URL-escaped):
 *   GET    {config host}{path}                                      config file, unsigned
 *   POST   /users                   {"device_id","password"}        new user -> {"user_id"}
 *   PUT    /users/{user}/social_networks/{provider}/{sn_id}  {"params":{...}}   associate
 *   DELETE /users/{user}/social_networks/{provider}/{sn_id}                    dissociate
 *   GET    /users/{user}/buckets/{bucket}                          -> {"data","format_version"}
 *   PUT    /users/{user}/buckets/{bucket}  {"data","format_version"}
 *   POST   /buckets/{bucket}/facebook      {"fb_ids":[...]}     -> [{"fb_id","user_id","data":{...}}]
 *   POST   /users/{user}/payments/{store}  {"receipt",...}      receipt validation
 * All but the first two are signed with the given user context; an ETag is sent as a condition.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Services.Authentication;

namespace Alsanor.Services.Core.Network
{
    /// <summary>
    /// Each public method turns service arguments into one SbsRequest and sends nothing itself.
    /// SbsNetworking sends it later and signs it when UseSignature is set. Protocol, host and
    /// timeout come from the SbsRequest constructor's defaults unless a method overrides them.
    /// Every variable path segment goes through Escape. Signed requests are built by
    /// CreateSignedRequest first, and any body is attached afterwards.
    /// </summary>
    public class SbsRequestFactory
    {
        public SbsRequest CreateGetAbConfigRequest(string host, string path, int timeoutInSeconds)
        {
            // Only the host and timeout change. With no user context and no signature, this
            // request can go out before any user exists.
            return new SbsRequest(SbsHttpMethod.Get, path) { Host = host, TimeoutInSeconds = timeoutInSeconds };
        }

        public SbsRequest CreateNewUserRequest(UserContext userContext)
        {
            // This request stays unsigned because the new user has no user_id yet. userContext
            // must not be null, since device_id and password are read from it here.
            return new SbsRequest(SbsHttpMethod.Post, "/users")
            {
                UserContext = userContext,
                Body = JSON.Serialize(new Dictionary<string, object>
                {
                    {"device_id", userContext.device_id},
                    {"password", userContext.password}
                })
            };
        }

        public SbsRequest CreateCreateSocialAssociationSbsRequest(UserContext userContext, string etag, string providerId,
                                                                  string socialNetworkId, Dictionary<string, string> authenticationParams)
        {
            // userContext must not be null, because SocialNetworkPath reads its user_id.
            var request = CreateSignedRequest(SbsHttpMethod.Put, SocialNetworkPath(userContext, providerId, socialNetworkId), userContext, etag);
            // The provider's parameters are sent as a nested object under "params", not as
            // top-level keys.
            request.Body = JSON.Serialize(new Dictionary<string, object> {{"params", authenticationParams}});
            return request;
        }

        public SbsRequest CreateDeleteSocialAssociationRequest(UserContext userContext, string etag, string providerId, string socialNetworkId)
        {
            // There is no body, so the body line of the signed text is empty.
            return CreateSignedRequest(SbsHttpMethod.Delete, SocialNetworkPath(userContext, providerId, socialNetworkId), userContext, etag);
        }

        public SbsRequest CreateReadBucketRequest(UserContext userContext, string userId, string bucket, int timeoutInSeconds)
        {
            // The path uses userId, which may belong to another player, while the signature is
            // keyed with userContext. Reads send no ETag.
            var request = CreateSignedRequest(SbsHttpMethod.Get, BucketPath(userId, bucket), userContext, null);
            request.TimeoutInSeconds = timeoutInSeconds;
            return request;
        }

        public SbsRequest CreateWriteBucketRequest(UserContext userContext, string bucket, string data, int formatVersion, string etag)
        {
            // A write always targets the signing user's own bucket. A null etag sends no
            // condition.
            var request = CreateSignedRequest(SbsHttpMethod.Put, BucketPath(userContext.user_id, bucket), userContext, etag);
            request.Body = JSON.Serialize(new Dictionary<string, object> {{"data", data}, {"format_version", formatVersion}});
            return request;
        }

        public SbsRequest CreateReadBucketWithFacebookIdsRequest(UserContext userContext, string bucket, List<string> facebookIds)
        {
            // Only the bucket is in the path, so the caller's identity travels only in the signing
            // headers.
            var request = CreateSignedRequest(SbsHttpMethod.Post, "/buckets/" + Escape(bucket) + "/facebook", userContext, null);
            request.Body = JSON.Serialize(new Dictionary<string, object> {{"fb_ids", facebookIds}});
            return request;
        }

        public SbsRequest CreatePaymentValidationRequest(UserContext userContext, string store, Dictionary<string, object> body)
        {
            var request = CreateSignedRequest(SbsHttpMethod.Post, "/users/" + Escape(userContext.user_id) + "/payments/" + Escape(store), userContext, null);
            // The caller's dictionary is serialized as it is, so it must already hold the fields
            // the store expects.
            request.Body = JSON.Serialize(body);
            return request;
        }

        /// <summary>
        /// Body is left null here. Callers set it before sending, because the request signature
        /// covers the body.
        /// </summary>
        private static SbsRequest CreateSignedRequest(HttpMethod method, string path, UserContext userContext, string etag)
        {
            return new SbsRequest(method, path) { UserContext = userContext, UseSignature = true, ETag = etag };
        }

        private static string SocialNetworkPath(UserContext userContext, string providerId, string socialNetworkId)
        {
            // For example, user "a b", provider "facebook" and id "42" give
            // "/users/a%20b/social_networks/facebook/42".
            return "/users/" + Escape(userContext.user_id) + "/social_networks/" + Escape(providerId) + "/" + Escape(socialNetworkId);
        }

        private static string BucketPath(string userId, string bucket)
        {
            return "/users/" + Escape(userId) + "/buckets/" + Escape(bucket);
        }

        private static string Escape(string segment)
        {
            // A null segment becomes empty, so a null bucket yields "/users/u/buckets/" instead of
            // throwing. A "/" inside a segment becomes "%2F", so one id cannot add path levels.
            return Uri.EscapeDataString(segment ?? "");
        }
    }
}
