/*
 * Reads and writes the player's buckets on the server (paths in SbsRequestFactory). A bucket is
 * sent and answered as {"data": string, "format_version": int}. A write is conditional on the
 * bucket's last known ETag; when the server refuses it (412/428) its answer carries the server's
 * data and ETag, the merge handler combines both and the merged data is written again (at most
 * MAX_MERGE_RETRIES times). Reads of a missing bucket (404) give no data. Other statuses and
 * network failures throw. The Async methods run the same work off the main thread.
 */
using System.Collections.Generic;
using Promises;
using Alsanor.CoreServices.Identity;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network;

namespace Alsanor.Services.KeyValueStore
{
    public class SbsKeyValueStore
    {
        public const int MAX_MERGE_RETRIES = 3;

        private readonly SbsNetworking _networking;
        private readonly SbsAuthentication _authentication;

        public SbsKeyValueStore(SbsNetworking networking, SbsAuthentication authentication)
        {
            _networking = networking;
            _authentication = authentication;
        }

        /// <summary>
        /// Reads the bucket of userId, or of the current user when userId is null.
        /// </summary>
        public SbsReadResult ReadFromBucket(string bucket, string userId, int timeoutInSeconds)
        {
            var userContext = _authentication.GetUserContext();
            var request = _networking.RequestFactory.CreateReadBucketRequest(
                userContext, userId ?? (userContext == null ? null : userContext.user_id), bucket, timeoutInSeconds);
            var response = _networking.SendRequest(request);
            switch ((int) response.StatusCode)
            {
                case 200:
                case 304:
                    return new SbsReadResult {Data = ParseData(response.BodyString), ETag = response.ETag};
                case 404:
                    return new SbsReadResult();
                default:
                    throw Failed(request, response);
            }
        }

        public Promise<SbsReadResult> ReadFromBucketAsync(string bucket, string userId, int timeoutInSeconds)
        {
            return Promise.WithAction(() => ReadFromBucket(bucket, userId, timeoutInSeconds));
        }

        public SbsWriteResult WriteJsonToBucket(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler)
        {
            ISbsData data = new SbsKeyValueStoreData(json, formatVersion);
            ISbsData merged = null;
            string etag = null;
            for (var attempt = 0; ; attempt++)
            {
                var request = _networking.RequestFactory.CreateWriteBucketRequest(
                    _authentication.GetUserContext(), bucket, data.Data, data.FormatVersion, etag);
                var response = _networking.SendRequest(request);
                switch ((int) response.StatusCode)
                {
                    case 200:
                    case 201:
                    case 204:
                        return new SbsWriteResult {Success = true, MergedSbsData = merged, ETag = response.ETag};
                    case 412:
                    case 428:
                        var serverData = ParseData(response.BodyString);
                        if (attempt >= MAX_MERGE_RETRIES || mergeHandler == null || serverData == null)
                        {
                            return new SbsWriteResult {Success = false, ETag = response.ETag};
                        }
                        data = merged = new SbsMergeOperation(data, serverData).Merge(mergeHandler);
                        etag = response.ETag;
                        break;
                    default:
                        throw Failed(request, response);
                }
            }
        }

        public Promise<SbsWriteResult> WriteJsonToBucketAsync(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return Promise.WithAction(() => WriteJsonToBucket(bucket, json, formatVersion, mergeHandler));
        }

        /// <summary>
        /// Reads the bucket of every player among the Facebook ids who has one.
        /// </summary>
        public List<SbsKeyValueStoreFbData> ReadFromBucketWithFacebookIds(string bucket, List<string> facebookIds)
        {
            var request = _networking.RequestFactory.CreateReadBucketWithFacebookIdsRequest(
                _authentication.GetUserContext(), bucket, facebookIds);
            var response = _networking.SendRequest(request);
            if ((int) response.StatusCode != 200)
            {
                throw Failed(request, response);
            }

            var result = new List<SbsKeyValueStoreFbData>();
            var entries = string.IsNullOrEmpty(response.BodyString) ? null : JSON.Deserialize(response.BodyString);
            if (entries != null && entries.IsCollection())
            {
                foreach (JSONNode entry in entries.AsCollection())
                {
                    result.Add(new SbsKeyValueStoreFbData
                    {
                        fb_id = entry.GetString("fb_id"),
                        user_id = entry.GetString("user_id"),
                        data = ParseData(entry["data"])
                    });
                }
            }
            return result;
        }

        public Promise<List<SbsKeyValueStoreFbData>> ReadFromBucketWithFacebookIdsAsync(string bucket, List<string> facebookIds)
        {
            return Promise.WithAction(() => ReadFromBucketWithFacebookIds(bucket, facebookIds));
        }

        private static SbsKeyValueStoreData ParseData(string body)
        {
            return string.IsNullOrEmpty(body) ? null : ParseData(JSON.Deserialize(body));
        }

        private static SbsKeyValueStoreData ParseData(JSONNode node)
        {
            if (node == null || node["data"] == null)
            {
                return null;
            }
            return new SbsKeyValueStoreData(node.GetString("data"), node.GetInt("format_version", -1));
        }

        private SbsNetworkingRequestFailedException Failed(SbsRequest request, SbsResponse response)
        {
            return new SbsNetworkingRequestFailedException(
                request.Method + " " + request.Path + " answered " + (int) response.StatusCode);
        }
    }
}
