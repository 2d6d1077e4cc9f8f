/*
 * Holds prize-draw state: the current pool id, the item ids collected per pool, the regular ticket
 * count, a progress credit capped at 100 and special ticket counts per ticket id. Update and
 * Export round-trip these as strings, with maps and lists as JSON. AvatarData.UpdateAvatarItems
 * reads pool_items to assign items to characters. The event-pool checks also treat collected minis
 * from MiniLevelData as owned.
 */
using System;
using System.Collections.Generic;

using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;

namespace TorreDor{
	public class GachaData{
		
		private const string CURRENT_SCHEME = "CURRENT_SCHEME";
		private const string SCHEME_ITEMS_LIST = "SCHEME_ITEMS_LIST";
		private const string SCHEME_AVATAR_ITEMS_LIST = "SCHEME_AVATAR_ITEMS_LIST";
		private const string GACAHA_TICKET = "GACAHA_TICKET";
		private const string GACHA_PROGRESS_BAR = "GACHA_PROGRESS_BAR";
		private const string SPECIAL_GACHA_TICKET = "SPECIAL_GACHA_TICKET";
		
		public const int GACHA_CREDIT_MAX = 100;
		
		public int gachaTicket = 0;
		
		private int _gachaCredit = 0;
		public int gachaCredit {
			get{
				return _gachaCredit;
			}
			// Values above GACHA_CREDIT_MAX are stored as the cap, so 130 becomes 100; lower
			// values, including negatives, are stored unchanged.
			set{
				if(value > GACHA_CREDIT_MAX)
					_gachaCredit = GACHA_CREDIT_MAX;
				else
					_gachaCredit = value;
			}
		}
		
		public int currentGachaPoolID = 1;
		
		/// <summary>
		/// True once any pool has an entry, even one with an empty item list.
		/// </summary>
		public bool hasGachaData{
			get {
				return pool_items.Count > 0;
			}
		}
		
		//对应卡池id为key，对应道具列表里的item_id为value
		public Dictionary<string ,List<int>> pool_items = new Dictionary<string, List<int>> ();
		
		
		/// <summary>
		/// Special ticket id -&gt; count held.
		/// </summary>
		public Dictionary<int, int> specialGachaDic = new Dictionary<int, int>();
		public List<int> specialTicketOrder = new List<int>();
		
		
		public void Update(JSONNode data ){
			// The key must be present, because the null default cannot be trimmed; a stored 0
			// becomes pool 1.
			currentGachaPoolID = int.Parse (data.GetString ( CURRENT_SCHEME, null ).Trim ());
			if (currentGachaPoolID == 0)
				currentGachaPoolID = 1;
			pool_items = JSON.Deserialize<Dictionary<string, List<int>>> ( data.GetString ( SCHEME_ITEMS_LIST,null ) );
			
			// Missing ticket or credit keys load as 0, and the credit passes through the setter,
			// so saved values above the cap are clamped.
			string gachaTicketStr = data.GetString( GACAHA_TICKET, "0" );
			gachaTicket = int.Parse(gachaTicketStr.Trim() );
			string gachaCreditStr = data.GetString( GACHA_PROGRESS_BAR, "0" );
			gachaCredit = int.Parse(gachaCreditStr.Trim());
			// Special tickets are replaced only when the key exists; otherwise the dictionary
			// already held is kept.
			if(data.HasKey( SPECIAL_GACHA_TICKET ))
			{
				specialGachaDic = JSON.Deserialize<Dictionary<int, int>>(data.GetString(SPECIAL_GACHA_TICKET, null));
			}
			
		}
		
		public int specialTicketNum
		{
			get {
				int count = 0;
				foreach( int key in specialGachaDic.Keys )
				{
					// Sums the counts of all special ticket ids.
					count = count + specialGachaDic[key];
				}
				return count;
			}
		}
		
		public int GetFirstSpecialTicke()
		{
			// Returns the first id with a positive count in dictionary enumeration order, or 0
			// when none is left.
			foreach( int key in specialGachaDic.Keys )
			{
				if(specialGachaDic[key] > 0 )
				{
					return key;
				}
			}
			return 0;
		}
		
		public void AddSpeiciTicket( int id , int num = 1)
		{
			if(specialGachaDic.ContainsKey(id))
			{
				// Adds num (default 1), creating the entry when missing.
				int tempNum = specialGachaDic[id];
				specialGachaDic[id] = tempNum+num;
			}
			else
			{
				specialGachaDic[id] = num;
			}
		}
		
		public void RemoveSpeicialTicke( int id , int num = 1 )
		{
			if(specialGachaDic.ContainsKey(id))
			{
				int tempNum = specialGachaDic[id];
				// Clamps at 0, so 1 minus 3 stores 0; an unknown id is stored with 0.
				tempNum = tempNum - num;
				specialGachaDic[id] = tempNum > 0 ? tempNum :0 ;
			}
			else
			{
				specialGachaDic[id] = 0;
			}
		}
		
		////获取已经获得过的英雄物品
		///
		public List<int> GetAllItems()
		{
			// Collects distinct item ids across all pools in first-seen order; each Contains scans
			// the result, so cost grows with the square of the item count.
			List<int> itemIDlist = new List<int>();
			
			List<int> itemsIDList;
			foreach( List<int> v in pool_items.Values )
			{
				itemsIDList = v;
				for( int i = 0 ; i < itemsIDList.Count; i++)
				{
					int itemID = itemsIDList[i];
					if(!itemIDlist.Contains(itemID))
					{
						itemIDlist.Add(itemID);
					}
				}
			}
			return itemIDlist;
		}
		
		public bool IsNewItem(int itemID)
		{
			// Rebuilds the full item list on every call.
			if(GetAllItems().Contains(itemID))
			{
				return false;
			}
			return true;
		}
		
		public int GetAllItemNum()
		{
			int itemCount = 0;
			foreach( List<int> v in pool_items.Values )
			{
				// Counts raw list lengths, so an id listed in two pools counts twice;
				// AddGachaItemOfPool never adds such a repeat, but loaded data is counted as it
				// is.
				itemCount = itemCount + v.Count;
			}
			return itemCount;
		}
		
		
		public IDictionary<string, string> Export () {
			Dictionary<string, string> map = new Dictionary<string, string> ();
			map [CURRENT_SCHEME] = currentGachaPoolID.ToString();
			map [SCHEME_ITEMS_LIST] = JSON.Serialize (pool_items);
			
			map [GACAHA_TICKET ] = gachaTicket.ToString();

			map[GACHA_PROGRESS_BAR] = gachaCredit.ToString();
			
			
			// Special tickets are always written, even when the dictionary is empty.
			map [SPECIAL_GACHA_TICKET ] = JSON.Serialize(specialGachaDic);
			
			return map;
		}	
		
		////添加新固定池道具
		///
		public void AddGachaItemOfPool( int poolID  , int itemID ){
			// An item already held in any pool is skipped, so each item id lives in at most one
			// pool; pool ids are stored as string keys.
			if(GetAllItems().Contains(itemID)){
				return;
			}else{
				string poolIDStr = poolID.ToString();
				if(pool_items.ContainsKey(poolIDStr)){
					List<int> itemIDList = pool_items[poolIDStr];
					if(!itemIDList.Contains(itemID)){
						itemIDList.Add(itemID);
					}
				}else{
					List<int> itemIDList = new List<int>();
					itemIDList.Add(itemID);
					pool_items[poolIDStr] = itemIDList;
				}
			}
		}
		
		////判断卡池里是否存在尚未获取的英雄
		///
		public bool HasNewItemOfPool( List<IGachaItem> gachaItemsOfPool ){
			
			// Returns true at the first pool item not yet collected.
			List<int> allItemIDs = GetAllItems();
			
			IGachaItem gachaItem = null;
			for( int i = 0 ; i < gachaItemsOfPool.Count ; i++ ){
				gachaItem = gachaItemsOfPool[i];
				if(!allItemIDs.Contains(gachaItem.item_id)){
					return true;
				}
			}
			return false;
		}

		////判断卡池里是否存在尚未获取的英雄
		///
		public bool HasNewItemOfPool( List<IEventGachaItem> gachaItemsOfPool ){

			// Like the other overload, but an item id found among the collected minis also counts
			// as owned.
			List<int> allItemIDs = GetAllItems();
            List<int> allMiniIDs = ModelInstance.Instance.user.miniLevelData.GetAllMini();

			IEventGachaItem gachaItem = null;
			for( int i = 0 ; i < gachaItemsOfPool.Count ; i++ ){
				gachaItem = gachaItemsOfPool[i];
				if(!allItemIDs.Contains(gachaItem.item_id) && !allMiniIDs.Contains(gachaItem.item_id)){
					return true;
				}
			}
			return false;
		}

		////获取卡池里尚未获取的英雄
		///
		public List<IEventGachaItem> GetNewItemsOfPool( List<IEventGachaItem> gachaItemsOfPool ){

			// Same ownership filter as above, returning every unowned item in pool order.
			List<IEventGachaItem> newGachaItems = new List<IEventGachaItem>();

			List<int> allItemIDs = GetAllItems();
            List<int> allMiniIDs = ModelInstance.Instance.user.miniLevelData.GetAllMini();

			IEventGachaItem gachaItem = null;
			for( int i = 0 ; i < gachaItemsOfPool.Count ; i++ ){
				gachaItem = gachaItemsOfPool[i];
				if(!allItemIDs.Contains(gachaItem.item_id) && !allMiniIDs.Contains(gachaItem.item_id)){
					newGachaItems.Add(gachaItem);
				}
			}
			return newGachaItems;
		}

		////判断当前卡池里是否存在尚未获取的英雄
		///
		public bool HasNewItemInCurrentGachaPool(){
			// Uses the pool id from ModelInstance.Instance.user.gachaData rather than this
			// instance's field.
			List<IGachaItem> gachaItemsOfPool = ModelInstance.Instance.gachaItemDic.GetGachaItemsByPoolID( ModelInstance.Instance.user.gachaData.currentGachaPoolID );
			return HasNewItemOfPool( gachaItemsOfPool );
		}
		
	}
}
