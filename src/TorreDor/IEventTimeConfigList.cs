/*
 * Per-activity time config lookups: the full list, the current page number and the next page's
 * config.
 */
using Alsanor.Foundation.Json;

using System.Collections.Generic;

namespace TorreDor
{
	public interface IEventTimeConfigList : IUpdateable 
	{
		List<EventTimeItemConfig> GetConfigListByActivityId(int activityId);
		int GetCurrentPage(int activityId);
		EventTimeItemConfig GetNextPageConfig(int activityId);

	}
}
