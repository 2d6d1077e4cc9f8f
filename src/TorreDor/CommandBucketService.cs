/*
 * Holds the player's game-master commands in a key-value bucket named Command. GetGMCommand asks
 * the Pitaya service to read them, and the read callback rebuilds the list and the count of
 * commands not yet successful. Callers process each command and call MarkAsProcessed, and Sync
 * then writes the whole list back and empties it. While any command is unsuccessful, each Update
 * raises onCheckNewCommands.
 */
using Alsanor.Services.Core.Data;
using System.Collections.Generic;
using Alsanor.ThreadSafe;
using Pitaya.Services;
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Mutable;
using Log = TorreDor.Log;
using Time = Alsanor.ThreadSafe.Time;


namespace TorreDor {
	public class CommandBucketService : KeyValueStoreService, ICommandBucketService {
		public const int FORMAT_VERSION = 1;

		private SbsCommandDataFactory _factory = new SbsCommandDataFactory();

		[Inject]
		public IPitayaService pitaya { get; set; }

		//Command Bucket Implementation:
		private bool needCheck = false;
		/// <summary>
		/// Starts with an empty delegate so that raising it needs no null check.
		/// </summary>
		public event System.Action onCheckNewCommands = delegate(){};

		protected override string bucketName {
			get { return "Command"; }
		}

		protected override string fileName {
			get { return "Command.json"; }
		}

		/// <summary>
		/// A fresh merge handler on every access; the handler keeps no state of its own.
		/// </summary>
		protected override IMergeHandler mergeHandler {
			get { return new CommandBucketMergeHandler (); }
		}

		protected override int formatVersion { get { return FORMAT_VERSION; } }

		public int uncompletedCommandsCount { get; private set; }

		public List<SbsCommandData> commands { get; private set; }

		/// <summary>
		/// The casts assume pitaya is the concrete PitayaService; the callback is set before the
		/// read so that the result reaches RefreshCommandData.
		/// </summary>
		public void GetGMCommand()
		{
			(pitaya as Pitaya.Services.PitayaService).readFinishedCallBack = RefreshCommandData;
			(pitaya as Pitaya.Services.PitayaService).ReadGmCommandFromBucket();
		}
		
		protected override void Initialize () {
			base.Initialize ();

			if (commands != null) {
				commands.Clear ();
			}
			uncompletedCommandsCount = 0;
		}

		/// <summary>
		/// Does nothing when there are no commands. Otherwise it detaches the read callback, writes
		/// every command and resets the local list and count.
		/// </summary>
		public void Sync(bool save = false) {
			if (commands == null || commands.Count <= 0) {
				return;
			}
			
			JSONArray serializedCommands = JSON.Factory.CreateArray();
			foreach (SbsCommandData commandData in commands) {
				serializedCommands.Add(commandData.Serialize());
			}
			(pitaya as Pitaya.Services.PitayaService).readFinishedCallBack = null;
			(pitaya as Pitaya.Services.PitayaService).WriteGmCommandToBucket(serializedCommands);
			commands.Clear();
			uncompletedCommandsCount = 0;
		}

		private void Update() {
			if (uncompletedCommandsCount > 0) {
				onCheckNewCommands();
			}
		}

		/// <summary>
		/// Replaces the list with commands parsed from the node's data array, skipping any the
		/// factory returns as null.
		/// </summary>
		private void RefreshCommandData(JSONNode node)
		{
			if (commands == null) {
				commands = new List<SbsCommandData> ();
			}
			commands.Clear ();
			foreach (JSONNode commandNode in node.GetNode("data").AsCollection()) {
				var command = _factory.CreateData(commandNode);
				if (command != null) {
					commands.Add (command);
				}
			}
			uncompletedCommandsCount = GetIncompleteCommands ().Count;
		} 
		
		public SbsCommandData GetCommandById(string id) {
			if (commands == null) {
				return null;
			}
			return commands.Find (c => c.id == id);
		}

		public List<SbsCommandData> GetIncompleteCommands() {
			if (commands != null) {
				return commands.FindAll (c => c.success == false);
			} else {
				return new List<SbsCommandData> ();
			}
		}

		/// <summary>
		/// Assumes the id is in the loaded list. It stamps the completion time and recounts, so a
		/// command marked unsuccessful still counts as uncompleted.
		/// </summary>
		public void MarkAsProcessed(string id, bool success) {
			Log.Info("COMMAND BUCKET SERVICE: MARKING AS PROCESSED " + id + " " + success);
			SbsCommandData command = commands.Find (c => c.id == id);
			command.completed_at = Alsanor.ThreadSafe.Time.EpochTime ();
			command.success = success;
			
			uncompletedCommandsCount = GetIncompleteCommands ().Count;
		}

	}
}
