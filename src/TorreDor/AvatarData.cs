/*
 * Tracks which characters the player owns and which collected items belong to each, in a map keyed
 * first by avatar type and then by avatar id. An avatar's type is its id rounded down to a
 * multiple of CharacterConstants.CHARACTER_NUM_LIMIT, so a base character's id equals its type.
 * UpdateAvatarData fills the map from GachaData.pool_items through the item dictionary, and
 * AddAvatarByID adds owned avatars with no items. The query methods read this map to decide
 * ownership and which variant to show. Update and Export only round-trip the current fight avatar
 * id.
 */
using System;
using System.Collections.Generic;

using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;

namespace TorreDor{
	
	public class AvatarData{
		
		private const string AVATAR_ITEMS_PAIR = "AVATAR_ITEMS_PAIR";
		private const string CURRENT_FIGHT_AVATAR = "CURRENT_FIGHT_AVATAR";
		
		/// <summary>
		/// Avatar type -&gt; (avatar id -&gt; item ids); an avatar stored with an empty list is
		/// owned but has no items yet.
		/// </summary>
		public Dictionary<int, Dictionary<int , List<int>>> avatar_items = new Dictionary<int, Dictionary<int, List<int>>>();
		
		public int currentFightAvatarID = CharacterConstants.CHARACTER_DEFAULT_ID_PENGUIN;
		
		public void Update(JSONNode data){
			// int.Parse throws on a null or non-numeric string, so the saved data must contain
			// this key.
			currentFightAvatarID = int.Parse(data.GetString(CURRENT_FIGHT_AVATAR, null));
		}
		
		public IDictionary<string, string>Export(){
			Dictionary<string, string> map = new Dictionary<string, string>();
			map[CURRENT_FIGHT_AVATAR] = currentFightAvatarID.ToString();

			return map;
		}
		
		
		public void UpdateAvatarData( GachaData gachaData , IAvatarItemDic itemDic)
		{
			UpdateAvatarItems(gachaData, itemDic);
		}
		
		/// <summary>
		/// Only ever adds: every item id in every pool is resolved to its avatar and type, and
		/// filed under them, creating the type and avatar levels as needed; an item already listed
		/// is skipped, so calling this repeatedly is harmless.
		/// </summary>
		public void UpdateAvatarItems( GachaData gachaData , IAvatarItemDic avatarItemDic )
		{
			List<int> itemsIDList;
			List<int> itemIDList;
			IAvatarItem avatarItem;
			int avatarID;
			int avatarType;
			
			foreach (var pool in gachaData.pool_items)
			{
				itemsIDList = pool.Value;
				for (int i = 0; i < itemsIDList.Count; i++)
				{
					int itemID = itemsIDList[i];
					// Each pooled item id must resolve in the dictionary, since the result is used
					// straight away without a null check.
					avatarItem = avatarItemDic.GetAvatarItemByID(itemID);
					avatarID = avatarItem.GetAvatarID();
					avatarType = avatarItem.GetAvatarType();
					
					if(avatar_items.ContainsKey(avatarType)){
						Dictionary<int, List<int>> avatarDic = avatar_items[avatarType];
						if(avatarDic.ContainsKey(avatarID)){
							List<int> itemIDs = avatarDic[avatarID];
							if(!itemIDs.Contains(itemID)){
								itemIDs.Add(itemID);	
							}
						}else{
							itemIDList = new List<int>();
							itemIDList.Add(itemID);
							avatarDic[avatarID] = itemIDList;
						}

					}else{
						Dictionary<int, List<int>> avatarDic = new Dictionary<int, List<int>>();
						itemIDList = new List<int>();
						itemIDList.Add(itemID);
						avatarDic[avatarID] = itemIDList;
						avatar_items[avatarType] = avatarDic;
					}
				}
			}
		}
		
		/// <summary>
		/// Each id gets an empty item list unless it is already owned; the return value is the last
		/// newly added id, or 0 when every id was already present or the list was empty. Example:
		/// [305, 306] with 305 owned returns 306.
		/// </summary>
		public int AddAvatarByID( List<int> avatarIDs )
		{
			int avatarType;
			int avatarID;
			int def = 0;
			
			for (int i = 0; i < avatarIDs.Count; i++)
			{ 
				avatarID = avatarIDs[i];
				avatarType = GetAvatarType(avatarID);
					
				if(avatar_items.ContainsKey(avatarType)){
					Dictionary<int, List<int>> avatarDic = avatar_items[avatarType];
					if(!avatarDic.ContainsKey(avatarID)){
						List<int> itemIDs = new List<int> ();
						avatarDic[avatarID] = itemIDs;
						def = avatarID;
					}
				}else{
					Dictionary<int, List<int>> avatarDic = new Dictionary<int, List<int>>();
					List<int> itemIDs = new List<int>();
					avatarDic[avatarID] = itemIDs;
					avatar_items[avatarType] = avatarDic;
					def = avatarID;
				}
				
			}
			return def;
		}
		
		/// <summary>
		/// Flattens avatar ids across all types, skipping ids of 0 or less; the order follows
		/// dictionary enumeration and is not sorted.
		/// </summary>
		public List<int> GetAllAvatarIDByItem()
		{
			List<int> avatarIDs = new List<int>();
			
			foreach (Dictionary<int, List<int>> dic in avatar_items.Values )
			{
				foreach( int avatarID in dic.Keys )
				{
					if(avatarID > 0)
					{
						avatarIDs.Add(avatarID);
					}
				}
			}
			return avatarIDs;
		}
		
		/// <summary>
		/// Takes any avatar id, not a type, and returns the owned positive ids sharing its type in
		/// ascending order; an unowned type gives an empty list.
		/// </summary>
		public List<int> GetAvatarIDOfType( int avatarID )
		{
			List<int> avatarIDs = new List<int>();
			
			int avatarType = GetAvatarType(avatarID);
			if(avatar_items.ContainsKey(avatarType))
			{
				foreach( int avatarID_ in avatar_items[avatarType].Keys )
				{
					if(avatarID_ > 0)
					{
						avatarIDs.Add(avatarID_);
					}
				}
				avatarIDs.Sort();
			}
			
			return avatarIDs;
		}
		
		///获得某个外形是否获取，需要在图鉴中进行选择，专用外形不需要
		public bool IsGotWithAvatar( int avatarID)
		{
			int avatarType = GetAvatarType(avatarID);
            // A base character's id equals its type, so owning any variant of that type counts as
            // owning the base.
            if (avatarID == avatarType)
            {
                return avatar_items.ContainsKey(avatarType);
            }

            return avatar_items.ContainsKey(avatarType) && avatar_items[avatarType].ContainsKey(avatarID);
		}
		///获得某个外形是否获取，不需要在图谱中进行选择，像小丑一类的
		public bool IsGotWithAvatarType( int avatarID )
		{
			int avatarType = GetAvatarType(avatarID);
			return avatar_items.ContainsKey(avatarType);
		}
		
		public int GetAvatarType( int avatarID ){
			// Integer division truncates, then multiplying restores the scale: if
			// CHARACTER_NUM_LIMIT were 100, id 305 gives type 300, and 300 gives itself.
			int avatarType = (avatarID / CharacterConstants.CHARACTER_NUM_LIMIT) * CharacterConstants.CHARACTER_NUM_LIMIT;
			return avatarType;
		}
		
		public List<int> GetAvatarTypeList( List<int> avatarIDs )
		{
			List<int> avatarTypes = new List<int>();
			foreach( int avatarID in avatarIDs )
			{
				// Same rounding as GetAvatarType, applied per id, keeping input order and
				// duplicates.
				int avatarType = (avatarID / CharacterConstants.CHARACTER_NUM_LIMIT) * CharacterConstants.CHARACTER_NUM_LIMIT;
				avatarTypes.Add(avatarType);
			}
			return avatarTypes;
		}
		
		public List<int> GetItemIDOfAvatar( int avatarID )
		{
			// Builds a new list and copies the items into it, so callers such as GetBestChar can
			// append to the result without changing stored data.
			List<int> itemIDList = new List<int>();
			int avatarType = GetAvatarType(avatarID);
			if(avatar_items.ContainsKey(avatarType))
			{
				Dictionary<int, List<int>> avatarDic = avatar_items[avatarType];
				
				if(avatarDic.ContainsKey( avatarID ))
				{
					itemIDList.AddRange(avatarDic[avatarID]);
				}
			}
			return itemIDList;
		}
		
		////服饰化分系统
		///
		//给定角色类型，返回当前要使用的角色id，解放版本
		public int GetBestChar(int char_id)
		{
			// Returns 0 when no variant of the type is owned, and an owned specific variant as is;
			// otherwise it picks, among the owned variants of the type, the one with the most
			// items. Variants and items are read through ModelInstance.Instance.user.avatarData.
			if (!IsGotWithAvatarType(char_id))
			{
				return 0;
			}
			if (char_id % CharacterConstants.CHARACTER_NUM_LIMIT != 0 && IsGotWithAvatar(char_id))
			{
				return char_id;
			}
			////默认返回基础角色	
			List<int> itemListOfAvatarID = ModelInstance.Instance.user.avatarData.GetAvatarIDOfType(char_id);
			int nums = 0;
			int defaultAvatarID = char_id;
			for (int i = 0; i < itemListOfAvatarID.Count; i++)
			{
				int avatarID = itemListOfAvatarID[i];
				List<int> no = ModelInstance.Instance.user.avatarData.GetItemIDOfAvatar(avatarID);

				// The mini belongs to char_id's character, so when it has been collected it adds
				// one item to every candidate alike.
				ICharacterInfo nn = ModelInstance.Instance.characterInfoList.GetCharacterByID(char_id);
				//加上小精灵
				AddMiniToItems(nn, no);
				
				// nums starts at 0 and the test is <=, so the first candidate is always taken and
				// ties go to the later, higher id: sorted [301, 302] with 2 items each picks 302.
				if (nums <= no.Count)
				{
					defaultAvatarID = avatarID;
					nums = no.Count;
				}
			}
			return defaultAvatarID;
		}

		/// <summary>
		/// Appends the character's mini id only when GetMiniIDByAvatar returns a positive id,
		/// meaning that mini has been collected.
		/// </summary>
		private void AddMiniToItems(ICharacterInfo avatar, List<int> items)
		{
			int miniID = ModelInstance.Instance.user.miniLevelData.GetMiniIDByAvatar(avatar);
			if (miniID > 0)
				items.Add(miniID);
		}
		
	}
}
