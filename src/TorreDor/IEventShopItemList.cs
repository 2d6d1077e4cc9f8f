/*
 * Looks up event shop items by id, or a given number of them for one event.
 */
using Alsanor.Foundation.Json;
using System.Collections.Generic;


namespace TorreDor
{
	public interface IEventShopItemList : IUpdateable
	{
		IEventShopItem GetItemByID(int id);
		List<IEventShopItem> GetItemsByEventID(int eventId, int num);
	}
}
