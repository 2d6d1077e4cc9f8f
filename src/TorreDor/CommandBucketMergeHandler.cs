/*
 * Merges the local and server copies of the command bucket, each a JSON array of command objects.
 * Missing, empty or literal "null" data on either side counts as an empty array. Commands are
 * matched by id: one present on both sides is combined field by field, while unmatched commands
 * are all kept, local ones first and the remaining server ones after. The result is serialized
 * back as JSON rich data.
 */
using System;
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Mutable;
using Alsanor.Services.Core.Data;
using Log = TorreDor.Log;

namespace TorreDor {
	public class CommandBucketMergeHandler : IMergeHandler {
		public ISbsData HandleMerge (ISbsData myData, ISbsData serverData) {
			JSONArray localCommands = DataIsValid (myData) ? JSON.Deserialize (myData.Data).AsCollection () : null;
			localCommands = localCommands ?? JSON.Factory.CreateArray ();
			JSONArray serverCommands = DataIsValid (serverData) ? JSON.Deserialize (serverData.Data).AsCollection () : null;
			serverCommands = serverCommands ?? JSON.Factory.CreateArray ();

			return new SbsRichData(
				JSON.Serialize(
					MergeCommandList(localCommands, serverCommands)
				),
				SbsRichData.RepresentationFormat.Json
			);
		}

		/// <summary>
		/// The comparison ignores case, so "NULL" or "Null" also count as no data.
		/// </summary>
		private static bool DataIsValid (ISbsData data) {
			return data != null
				&& !string.IsNullOrEmpty (data.Data)
				&& data.Data.ToLowerInvariant () != "null";
		}

		/// <summary>
		/// Matched entries are removed from serverList as it goes, so each server command is used
		/// at most once: local [a,b] and server [b,c] give [a, merged b, c].
		/// </summary>
		private JSONNode MergeCommandList(JSONArray localList, JSONArray serverList) {
			JSONArray mergedList = JSON.Factory.CreateArray ();

			foreach (JSONNode command in localList) {
				JSONNode serverCommand = Find (serverList, "id", command.GetString ("id"));

				if (serverCommand != null) {
					serverList.Remove (serverCommand);
					mergedList.Add (MergeCommand (command, serverCommand));
				} else {
					mergedList.Add (command);
				}
			}

			foreach(JSONNode serverCommand in serverList) {
				mergedList.Add(serverCommand);
			}

			return mergedList;
		}

		/// <summary>
		/// Returns the first node whose key equals the value, or null.
		/// </summary>
		private JSONNode Find(JSONArray array, string key, string value) {
			JSONNode result = null;

			foreach (JSONNode node in array) {
				if (node.GetString (key) == value) {
					result = node;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Identity fields come from the server copy. The command counts as successful if either
		/// side succeeded, and completed_at takes the later value, so 0 locally and 1700 on the
		/// server gives 1700.
		/// </summary>
		private JSONNode MergeCommand(JSONNode localCommand, JSONNode serverCommand) {
            Log.Info("MERGING COMMANDS "
                     + JSON.Serialize(localCommand)
                     + " AND "
                     + JSON.Serialize(serverCommand));

			JSONNode result = JSON.Factory.CreateObjectAsNode ();

            
			result.Add ("id", serverCommand.GetString ("id"));
			result.Add ("name", serverCommand.GetString ("name"));
			result.Add ("args", serverCommand.GetCollection ("args"));
			result.Add ("created_at", serverCommand.GetString ("created_at"));
			bool localCommandSuccess = localCommand.GetBoolean ("success");
			bool remoteCommandSuccess = serverCommand.GetBoolean("success");
			result.Add ("success", localCommandSuccess || remoteCommandSuccess);
			result.Add ("completed_at", Math.Max(localCommand.GetInt("completed_at"), serverCommand.GetInt("completed_at")));

            Log.Info("MERGE RESULT: " + JSON.Serialize(result));
			return result;
		}
	}
}
