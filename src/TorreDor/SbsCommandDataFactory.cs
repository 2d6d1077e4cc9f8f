/*
 * Builds an SbsCommandData by creating an empty instance and filling it with a single Update call.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class SbsCommandDataFactory
	{
		public SbsCommandDataFactory()
		{
		}

		public SbsCommandData CreateData(JSONNode node)
		{
			SbsCommandData commandData = new SbsCommandData();
			commandData.Update(node);
			return commandData;
		}
	}
}
