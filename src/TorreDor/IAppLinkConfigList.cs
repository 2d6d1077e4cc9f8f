/*
 * Contract for the app link config table, with lookup by id and a list of all entries.
 */
using System.Collections.Generic;
namespace TorreDor {
	public interface IAppLinkConfigList : IUpdateable
	{
        AppLinkConfig GetItemById(int id);
        List<AppLinkConfig> GetAll();
	}
}
