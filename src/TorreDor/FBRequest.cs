/*
 * Wraps a Facebook request payload and reads typed fields from it, returning an empty string or an
 * empty dictionary when keys are missing.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace TorreDor
{
	public class FBRequest
	{
		private static readonly IDictionary<string, object> emptyDict = new Dictionary<string, object>();
		private IDictionary<string, object> _content;

		public string id { get; private set; }

		public IDictionary<string, object> content
		{
			get { return _content; }
			set
			{
				// The passed dictionary is changed in place: its data string is replaced by the
				// parsed JSON object. The setter must run only once per payload, because a second
				// run would find an object where GetString expects a string.
				_content = value;

				var data = GetString(_content, FBParams.DATA);

				_content[FBParams.DATA] = Json.Deserialize(data);
			}
		}

		public string type { get { return GetString(data, FBParams.TYPE); } }
		public string senderName { get { return GetString(GetDict(content, FBParams.FROM), FBParams.FIRST_NAME); } }
		public string senderId { get { return GetString(GetDict(content, FBParams.FROM), FBParams.ID); } }
		public IDictionary<string, object> data { get { return GetDict(content, FBParams.DATA); } }

		public FBRequest(string id)
		{
			this.id = id;
		}

		private static IDictionary<string, object> GetDict(IDictionary<string, object> dict, string key)
		{
			return GetData<IDictionary<string, object>>(dict, key, emptyDict);
		}

		private static string GetString(IDictionary<string, object> dict, string key)
		{
			return GetData(dict, key, "");
		}

		private static T GetData<T>(IDictionary<string, object> dict, string key, T defValue)
		{
			object value = defValue;

			// A null dictionary or a missing key yields the default, while a stored value of
			// another type makes the cast throw InvalidCastException.
			if (dict != null && !dict.TryGetValue(key, out value))
			{
				value = defValue;
			}

			return (T)value;
		}
	}
}
