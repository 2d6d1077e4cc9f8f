/*
 * Lookups over event gacha items by theme and id, by theme alone or all at once, plus a random
 * pick from a list the caller supplies.
 */
using Alsanor.Foundation.Json;
using System.Collections.Generic;

namespace TorreDor
{
	public interface IEventGachaItemDic : IUpdateable 
	{
		IEventGachaItem GetGachaItemByID(int themeId, int id);
		List<IEventGachaItem>  GetGachaItemsByActivityId(int themeID);
		int GetThemeIDByID(int id);
		List<IEventGachaItem> GetAllGachaItems();
		IEventGachaItem GetRandomItemByList(List<IEventGachaItem> inputList);
	}
}
