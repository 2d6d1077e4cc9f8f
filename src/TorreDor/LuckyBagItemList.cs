/*
 * Stores lucky bag items by id; a later record with the same id replaces the earlier one.
 * GetLuckyBagsByID scans every item and returns a new list, which is empty when the bag id matches
 * nothing.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class LuckyBagItemList : ILuckyBagItemList, IUpdateable
	{
		Dictionary<int, ILuckyBagItem> luckyBagDic = new Dictionary<int, ILuckyBagItem>();

		public List<ILuckyBagItem> GetLuckyBagsByID(int bagID)
		{
			List<ILuckyBagItem> bags = new List<ILuckyBagItem>();
			foreach (var item in luckyBagDic)
			{
				if (item.Value.bagID == bagID)
				{
					bags.Add(item.Value);
				}
			}
			return bags;
		}

		public void Update(JSONNode data)
		{
			luckyBagDic.Clear();
			var levelsList = data.GetCollection("content") as JSONArray;
			foreach (var key in levelsList)
			{
				var luckyBag = new LuckyBagItem();
				luckyBag.Update(key);
				luckyBagDic[luckyBag.id] = luckyBag;
			}
		}
	}
}
