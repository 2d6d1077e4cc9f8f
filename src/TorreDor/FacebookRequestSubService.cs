/*
 * Sends Facebook app requests in batches and polls the player's incoming app requests. Outgoing
 * requests are cached per type by EnqueueAppRequest and sent by Flush in chunks of at most 50
 * recipients; each send queues its type so the matching completion can report it to
 * TrackingService. While logged in, Update polls /me/apprequests on a fixed interval, and new
 * requests of a known type are added to availableRequests and announced through onRequestsUpdate.
 * Deep-link ids take a separate path that fetches each request by id. Logout clears all state.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using Alsanor.Foundation.Json;

// ReSharper disable once CheckNamespace
namespace TorreDor
{
	public class FacebookRequestSubService : FacebookSubService
	{
		private const float PULL_REQUEST_INTERVALL = 31.0f;
		private const int MAX_REQUESTS_PER_CALL = 50;

		/// <summary>
		/// Types of sends awaiting completion, oldest first; each completion dequeues one, so
		/// results are paired with sends by order.
		/// </summary>
		private readonly Queue<string> _sendRequestsType = new Queue<string>();
		
		/// <summary>
		/// Ids already handled. Pulled requests of a known type are stored with a null value, so
		/// treat this as a set; a deep-link id holds its FBRequest until the request data arrives.
		/// </summary>
		private readonly Dictionary<string, FBRequest> _allRequests = new Dictionary<string, FBRequest>();

		/// <summary>
		/// Requests of a known type that the game can show; DeleteRequest removes entries from
		/// here.
		/// </summary>
		private readonly IList<FBRequest> _availableRequests = new List<FBRequest>();

		public IList<FBRequest> availableRequests
		{
			get { return _availableRequests; }
		}

		public int availableRequestCount
		{
			get { return availableRequests.Count; }
		}

		/// <summary>
		/// Pending outgoing requests per type, emptied by Flush.
		/// </summary>
		private readonly IDictionary<string, FBRequestData> _requestCache = new Dictionary<string, FBRequestData>();
		private TrackingService _trackingService;
		private bool _active;
		private float _nextPullRequests;

		public event Action onRequestsUpdate = () => { };

		public FacebookRequestSubService(FacebookService facebookService, TrackingService trackingService) : base(facebookService)
		{
			_trackingService = trackingService;
			
			// Login does not reset _nextPullRequests, so the first pull follows the existing
			// schedule, which starts at zero.
			_facebookService.onLogin += () => { _active = true; };
			_facebookService.onLogout += OnLogout;
		}

		public override void Update(float currentTime)
		{
			if (_active && currentTime > _nextPullRequests)
			{
				PullRequests();
				_nextPullRequests = currentTime + PULL_REQUEST_INTERVALL;
			}
		}

		public void EnqueueAppRequest(string type, string to, string title, string message,
			IDictionary<string, object> data = null)
		{
			EnqueueAppRequest(type, new[] {to}, title, message, data);
		}

		/// <summary>
		/// The first call for a type fixes title, message and data; later calls for that type
		/// before Flush only add recipients. Example: type "a" to x, then "a" to y with another
		/// title, sends one request to x and y with the first title.
		/// </summary>
		public void EnqueueAppRequest(string type, string[] to, string title, string message,
			IDictionary<string, object> data = null)
		{
			FBRequestData requestData;
			if (!_requestCache.TryGetValue(type, out requestData))
			{
				_requestCache[type] = requestData = new FBRequestData();
				requestData.title = title;
				requestData.message = message;
				requestData.data = data;
			}

			requestData.to.AddRange(to);
		}

		public void Flush()
		{
			//flush all cached requests
			foreach (KeyValuePair<string, FBRequestData> cachedRequest in _requestCache)
			{
				FBRequestData rd = cachedRequest.Value;
				string[] ids = rd.to.ToArray();
				// Example: 120 ids give chunks of 50, 50 and 20; exactly 100 ids give two chunks
				// of 50.
				for (int i = 0; i < ids.Length; i += MAX_REQUESTS_PER_CALL)
				{
					int count = i + MAX_REQUESTS_PER_CALL < ids.Length ? MAX_REQUESTS_PER_CALL : ids.Length - i;
					string[] to = new string[count];
					Array.Copy(ids, i, to, 0, count);
					SendAppRequest(rd.title, rd.message, rd.data, to);
				}
			}

			// Cleared after all sends, so each cached recipient is sent once per Flush.
			_requestCache.Clear();
		}

		private void SendAppRequest(string title, string message, IDictionary<string, object> data = null,
			string[] to = null)
		{
			// The tracked type comes from the "type" entry of data, otherwise "unknown"; one type
			// is queued per call, to match one completion.
			string type = "unknown";
			if (data != null && data.ContainsKey("type"))
			{
				type = data["type"].ToString();
			}

			_sendRequestsType.Enqueue(type);
			
            // The data dictionary is sent as a JSON string, or as an empty string when there is
            // none.
            string payload = data != null ? Json.Serialize(data) : "";
			FB.AppRequest(
				message: message,
				to: to,
				filters: null,
				excludeIds: null,
				maxRecipients: null,
				data: payload,
				title: title,
				callback: OnAppRequestCompleted);
		}

		public FBRequest GetFacebookRequest(string id)
		{
			for (int i = 0; i < availableRequestCount; i++)
			{
				FBRequest request = _availableRequests[i];
				if (request.id == id)
				{
					return request;
				}
			}

			return null;
		}

		public void DeleteRequest(string id)
		{
			// Removes only the first match, from the local list first, and raises the event before
			// the Graph delete is sent; the id stays in _allRequests, so later pulls do not add it
			// back.
			for (int i = 0; i < availableRequestCount; i++)
			{
				if (_availableRequests[i].id == id)
				{
					_availableRequests.RemoveAt(i);
					onRequestsUpdate();
					FB.API("/" + id, HttpMethod.DELETE, OnRequestDeleted);
					return;
				}
			}
		}

		private void OnAppRequestCompleted(IAppRequestResult result)
		{
			// Either branch dequeues one type, which keeps the queue aligned with the outstanding
			// sends.
			if (_trackingService != null)
			{
				TrackRequest(result);
			}
			else if (_sendRequestsType.Count > 0)
			{
				_sendRequestsType.Dequeue();
			}
		}

		private void TrackRequest(IResult result)
		{
			// Dequeued before the error check, so a failed send still consumes its entry.
			string sentType = _sendRequestsType.Count > 0 ? _sendRequestsType.Dequeue() : null;
			if (result != null && result.Error == null && result.RawResult != null)
			{
				JSONNode node = JSON.Deserialize(result.RawResult);

				// Tracks only when the response has both request and to and a type was pending;
				// the type is lowercased and the recipient ids are joined with commas and counted.
				if (node.HasKey("request") && node.HasKey("to") && sentType != null)
				{
					List<string> ids = new List<string>();
					IList<JSONNode> to = node.GetCollection("to");
					for (int i = 0, n = to.Count; i < n; i++)
					{
						JSONNode toNode = to[i];
						ids.Add(toNode.AsString());
					}

					string requestType = sentType.ToLower();
					
					_trackingService.TrackFacebookRequestsSend(requestType, string.Join(",",ids.ToArray()), node.GetString("request"), ids.Count);
				}
			}
		}

		private void PullRequests()
		{
			Log.Info("FACEBOOK : PULLING REQUESTS");
			FB.API("/me/apprequests?fields=id,data,created_time,from.first_name,from.id", HttpMethod.GET,
				OnPullRequestsComplete);
		}

		private void OnPullRequestsComplete(IGraphResult result)
		{
			if (result.Error != null)
			{
				Log.Info("Could not fetch Facebook requests " + result.Error);
				return;
			}

			var dict = result.ResultDictionary;
			System.Collections.IList data = (System.Collections.IList) dict["data"];
			bool anyNewRequest = false;
			for (int i = 0, n = data.Count; i < n; i++)
			{
				System.Collections.IDictionary requestDict = (System.Collections.IDictionary) data[i];
				string requestID = (string) requestDict["id"];
				// Ids seen before are skipped; a request of an unknown type is never stored, so it
				// is examined again on every pull.
				if (!_allRequests.ContainsKey(requestID))
				{
					FBRequest fbRequest = new FBRequest(requestID);
					anyNewRequest |= CompleteRequest(fbRequest, (Dictionary<string, object>) requestDict);
				}
			}

			if (anyNewRequest)
			{
				onRequestsUpdate();
			}

			// Logs the number of returned entries against all ids stored so far.
			Log.Info("FACEBOOK : FETCHED REQUESTS " + data.Count + " / " + _allRequests.Count);
		}

		private bool CompleteRequest(FBRequest fbRequest, IDictionary<string, object> data)
		{
			bool anyNewRequest = false;

			// Get Request Information
			fbRequest.content = data;

			if (IsKnownRequestType(fbRequest))
			{
				// The null value marks the id as handled; for a deep-link request it replaces the
				// stored FBRequest.
				_allRequests[fbRequest.id] = null;
				_availableRequests.Add(fbRequest);

				anyNewRequest = true;
			}

			return anyNewRequest;
		}

		private bool IsKnownRequestType(FBRequest request)
		{
			bool ret = false;
			// A type counts as known when it contains any entry of FBRequestType.all as a
			// substring.
			foreach (string type in FBRequestType.all)
			{
				if (request.type.Contains(type))
				{
					ret = true;
					break;
				}
			}

			return ret;
		}


		private void OnRequestDeleted(IGraphResult result)
		{
		}

		private void OnDeepLinkReceived(IGraphResult result)
		{
			Dictionary<string, string> paramDictionary = ParseDeepLinkURL(result.RawResult);
			if (paramDictionary != null)
			{
				// Request ids arrive joined by a URL-encoded comma. Example: request_ids=1%2C2
				// yields 1 and 2.
				string[] separator = { "%2C" };
				string[] ids = paramDictionary["request_ids"].Split(separator, StringSplitOptions.RemoveEmptyEntries);
				foreach (string requestID in ids)
				{
					if (!_allRequests.ContainsKey(requestID))
					{
						FBRequest fbRequest = new FBRequest(requestID);
						// Stored now so the completion handler can find the object by id, and so
						// repeated deep links do not fetch it twice.
						_allRequests[requestID] = fbRequest;

						// Request the app request content from Facebook
						FB.API("/" + requestID, HttpMethod.GET, OnDeeplLinkRequestDataComplete);
					}
				}
			}
		}

		private Dictionary<string, string> ParseDeepLinkURL(string url)
		{
			// Reads only the query string after the first '?'; returns null when there is none,
			// and a repeated name keeps its last value.
			int index = url.IndexOf("?");
			if (index >= 0)
			{
				string[] nameValuePairs = url.Substring(index + 1).Split(new char[] { '&' });
				Dictionary<string, string> paramDictionary = new Dictionary<string, string>();

				foreach (string nameValuePair in nameValuePairs)
				{
					string[] nameValue = nameValuePair.Split(new char[] { '=' });
					paramDictionary[nameValue[0]] = nameValue[1];
				}

				return paramDictionary;
			}

			return null;
		}

		private void OnDeeplLinkRequestDataComplete(IGraphResult result)
		{
			IDictionary<string, object> dict = result.ResultDictionary;
			string requestID = (string) dict["id"];
			FBRequest fbRequest = _allRequests[requestID];
			CompleteRequest(fbRequest, dict);
			// Raised even when the fetched request is of an unknown type and was not added.
			onRequestsUpdate();
		}

		/// <summary>
		/// Clears every collection and stops polling; _nextPullRequests is left as it was.
		/// </summary>
		private void OnLogout()
		{
			_allRequests.Clear();
			_availableRequests.Clear();
			_requestCache.Clear();
			_sendRequestsType.Clear();
			_active = false;
		}

		private class FBRequestData
		{
			public FBRequestData()
			{
				to = new List<string>();
			}

			public string title { get; set; }

			public string message { get; set; }

			public List<string> to { get; private set; }

			public IDictionary<string, object> data { get; set; }
		}
	}
}
