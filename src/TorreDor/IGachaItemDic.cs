/*
 * Gacha item lookups: by theme and id, by percent, the first item, pool contents as items or ids,
 * random picks that exclude given ids, a random percent, and listings of pools and items.
 */
using Alsanor.Foundation.Json;
using System.Collections.Generic;

namespace TorreDor
{
	public interface IGachaItemDic : IUpdateable 
	{
		IGachaItem GetGachaItemByID( int themeId, int id);
        IGachaItem GetGachItemByPercent(int themeID, int percent);

        IGachaItem GetFirstGachItem(int themeID);
        List<IGachaItem> GetGachaItemsByPoolID(int themeID);
        List<int> GetGachaItemIDsByPoolID(int themeID);
        List<int> GetGachaRandomItemsExclude(int themeID, List<int> excludeItems);
        int GetRandomPercent();

        int GetThemeIDByID(int id);

        List<int> GetAllGachaPoolID();
        List<IGachaItem> GetAllGachaItems();
	}
}
