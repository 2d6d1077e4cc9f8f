/*
 * Command base class whose first argument is an int: Update runs the base parsing, then reads
 * args[0] into argument, and Serialize writes argument as a one-element list.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Mutable;

namespace TorreDor
{
	public abstract class SbsCommandIntData:SbsCommandData
	{
		public int argument { get; private set; }
		protected SbsCommandIntData()
		{
		}
		public override void Update(JSONNode node)
		{
			base.Update(node);
			JSONArray argsCollection = node.GetCollection(ARGUMENTS_KEY);

			if(argsCollection != null && argsCollection.Count > 0)
			{
				argument = argsCollection[0].AsInt();
			}
			else
			{
				// argument keeps its previous value, 0 on a new object, when args is missing or
				// empty.
				Log.Error("SBS COMMAND INT DATA : FAILED TO PARSE ARGUMENTS " + JSON.Serialize(node));
			}
		}

		public override JSONNode Serialize()
		{
			JSONNode node = base.Serialize();
			node.Add(ARGUMENTS_KEY, new List<int>(){ argument });
			return node;
		}
	}
}
