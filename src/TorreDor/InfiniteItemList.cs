/*
 * Keeps timed items by id and returns an item's stored time value, or 0 for an unknown id.
 */
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;

namespace TorreDor
{
	public class InfiniteItemList : IInfiniteItemList, IUpdateable
	{
		Dictionary<int,IInfiniteItem> _infiniteItemDic
            = new Dictionary<int, IInfiniteItem> ();

        public void Update(JSONNode data)
		{
			// The dictionary is not cleared, so repeated loads keep old ids, and a repeated id
			// takes the latest entry's time.
			foreach(var item in data.GetCollection("content"))
            {
				var itemInfo = new InfiniteItem();
				itemInfo.Update(item);
				this._infiniteItemDic [itemInfo.id] = itemInfo;
            }
			
		}

		public int GetInfiniteHeartMinutes(int id)
		{
			if (_infiniteItemDic.ContainsKey (id)) {
				return _infiniteItemDic [id].time;
			}
			return 0;
		}
	}
}
