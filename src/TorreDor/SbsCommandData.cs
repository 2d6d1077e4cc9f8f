/*
 * Reads one command record from a JSON object and writes it back. Update copies the timestamps,
 * success flag, name, id and args array from the node under the key constants below, and Serialize
 * builds a new object node from the same fields and keys. arg keeps the first argument as a
 * string, with "0" as its fallback, and subclasses override both methods to add a typed argument.
 */
using System.Text;

using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Mutable;

namespace TorreDor
{
	public class SbsCommandData
	{
		// ------------------------------------------------------------------------
		// MEMBER VARIABLES
		// ------------------------------------------------------------------------
		public bool success { get; set; }
		public int completed_at { get; set; }
		public int created_at { get; private set; }
		public string name { get; private set; }
		public string id { get; private set; }
		public string arg { get; private set; }
		public JSONArray args { get; private set; }
		public const string CREATED_AT_KEY = "created_at";
		public const string COMPLETED_AT_KEY = "completed_at";
		public const string SUCCESS_KEY = "success";
		public const string NAME_KEY = "name";
		public const string ID_KEY = "id";
		public const string ARGUMENTS_KEY = "args";
		// ------------------------------------------------------------------------
		// PUBLIC API
		// ------------------------------------------------------------------------
		public virtual void Update(JSONNode node)
		{
			created_at = node.GetInt(CREATED_AT_KEY);
			completed_at = node.GetInt(COMPLETED_AT_KEY);
			success = node.GetBoolean(SUCCESS_KEY);
			name = node.GetString(NAME_KEY);
			id = node.GetString(ID_KEY);
			args = node.GetCollection(ARGUMENTS_KEY);
			// arg is reset on every Update, so it becomes "0" when args is null, empty, or has an
			// empty first entry; for example ["7"] gives "7" and [""] gives "0".
			arg = "0";
			if (args != null && args.Count > 0 && !string.IsNullOrEmpty(args[0].AsString()))
			{
				arg = args[0].AsString();
			}
		}

		public virtual JSONNode Serialize()
		{
			JSONNode node = JSON.Factory.CreateObjectAsNode();
       
			node.Add(CREATED_AT_KEY, created_at);
			node.Add(COMPLETED_AT_KEY, completed_at);
			node.Add(SUCCESS_KEY, success);
			node.Add(NAME_KEY, name);
			node.Add(ID_KEY, id);
			// The args key is written only when an args array was read; otherwise it is left out
			// of the node.
			if(args != null)
			{
				node.Add(ARGUMENTS_KEY, args);
			}
			return node;
		}
        
		public override string ToString()
		{
			// Shows the string form arg rather than the whole args array.
			return string.Format("[SbsCommand: created_at={0}, completed_at={1}, success={2}, name={3}, id={4}, arg={5}]", created_at, completed_at, success, name, id, arg);
		}
	}
}
