/*
 * Config record for one transition: the from stack pattern, the to code and the triggering event
 * id, read from JSON.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class UITransition
    {
		public string from
		{
			get;
			set;
		}
		
		public string to
		{
			get;
			set;
		}
		
		public string eventId
		{
			get;
			set;
		}

		public void Update(JSONNode data)
		{
			from = data.GetString("from");
			to = data.GetString("to");
			eventId = data.GetString("eventId");	
		}
	}
}
