/*
 * Turns per-level JSON configuration into CustomLevel objects. CustomLevelDic builds one
 * CustomLevel for each entry of "content" and keys it by its zero-based level. It sets buffDic and
 * activity before calling CustomLevel.Update, because item parsing looks up buffs to attach
 * discounts. UpdateActivityConfig later moves discounted prepare items onto a new activity, and
 * UpdateLevelListScore copies three-star thresholds into matching level-list entries. Each
 * Custem_Level_Item works out its effective cost when read, from its free flag, its activity
 * window and its discount rate.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Alsanor.Foundation.Json;


#region HEX4_INTERFACE

/** interface */

namespace TorreDor
{
	/// <summary>
	/// 自定义关卡数据结构
	/// </summary>
	public interface ICustomLevel : IUpdateable
	{
		int level { get; set;}
		int energy { get; set;}
		int maxtime { get; set;} 
		string bg{get;set;}
		int first_award { get; set;}
		int best_award { get; set;}
		
		string level_target { get; set; }
		
		/// <summary>
		/// Empty unless the config's star1 is positive; then it holds star1, star2 and star3 in
		/// that order.
		/// </summary>
		List<int> starThresholds { get; }
		
		int basic_award_num { get; set;}
		int energy_award { get; set;}
		int coin_award { get; set;}
		string basic_award_type { get; set; }
		int star_3_award_num { get; set;}
		int best_char { get; set;}
		string star_3_award_type { get; set;}
		List< Custem_Level_Item> prepareItem { get; }
		List< Custem_Level_Item> prepareItemRetry { get; }
		List< Custem_Level_Item> stageItem { get; }
		
		IBuffDic buffDic { get; set; }
		
		IActivity activity { get; set; }
		
		string bossName { get; set; }

		int levelDifficulty { get; set; }

		/// <summary>
		/// True only when blessOfGodCornerTime is positive.
		/// </summary>
		bool isBlessOfGodCorner { get; }
		
		int blessOfGodCornerTime { get; }
		
		// 开启祝福之角需要触发的次数
		int triggerBlessOfGodCornerTimes { get; }
	}

	/// <summary>
	/// 自定义关卡字典接口
	/// </summary>
	public interface ICustomLevelDic : IUpdateable
	{
		Dictionary< int, ICustomLevel> customLevels { get; }
		
		ICustomLevel GetItemByLevel( int level);
		
		void UpdateActivityConfig(IActivity activity);
		
		void UpdateLevelListScore(ILevelList levelList);
		
		void UpdateTest(JSONNode data);
	}

}
#endregion

#region HEX4_CLASS

/** class */

namespace TorreDor
{
	/// <summary>
	/// Every value is filled by Update. buffDic must be assigned before Update whenever any prepare
	/// slot has a positive item id, since GetLevelItem dereferences it.
	/// </summary>
	public class CustomLevel : ICustomLevel
	{
		/// <summary>
		/// These lists are created once and cleared in place on each Update, so callers holding a
		/// list reference see the refreshed contents.
		/// </summary>
		private List< Custem_Level_Item> _prepareItem = new List< Custem_Level_Item>();
		private List< Custem_Level_Item> _prepareItemRetry = new List< Custem_Level_Item>();
		private List< Custem_Level_Item> _stageItem = new List< Custem_Level_Item>();
		private List<int> _starThresholds = new List<int>();

		public int energy
		{
			get;
			set;
		}

		public string bg
		{
			get;
			set;
		}
		
		

		public int level
		{
			get;
			set;
		}

		public int maxtime
		{
			get;
			set;
		}

		public int basic_award_num
		{
			get;
			set;
		}

		public int star_3_award_num
		{
			get;
			set;
		}

		public string star_3_award_type
		{
			get;
			set;
		}

		
		public string basic_award_type {
			get;
			set;
		}


		public List< Custem_Level_Item> prepareItem {
			get {
				return _prepareItem;
			}
		}
		
		public List< Custem_Level_Item> prepareItemRetry {
			get {
				return _prepareItemRetry;
			}
		}
		
		public List< Custem_Level_Item> stageItem {
			get {
				return _stageItem;
			}
		}

		public int energy_award
		{
			get;
			set;
		}

		public int coin_award
		{
			get;
			set;
		}

		public int best_char
		{
			get;
			set;
		}

		public int first_award
		{
			get;
			set;
		}

		public int best_award
		{
			get;
			set;
		}

		public string level_target {
			get;
			set;
		}

		public List<int> starThresholds {
			get {
				return _starThresholds;
			}
		}
		
		public IBuffDic buffDic
		{
			get;
			set;
		}

		
		public IActivity activity
		{
			get;
			set;
		}

		public string bossName
		{
			get;
			set;
		}

		public int levelDifficulty
		{
			get;
			set;
		}

		public bool isBlessOfGodCorner
		{
			get
			{
				return blessOfGodCornerTime > 0;
			}
		}
		
		public int blessOfGodCornerTime
		{
			get;
			private set;
		}

		public int triggerBlessOfGodCornerTimes
		{
			get;
			private set;
		}

		/// <summary>
		/// Builds one item from index-numbered keys; for example, index 2 reads item2_cost,
		/// item2_id, item2_name and costtype_2. Activity and discount rate are attached only when
		/// the item's buff has a positive discount_rate.
		/// </summary>
		private Custem_Level_Item GetLevelItem(JSONNode data, int index)
		{
			string costKey = "item" + index + "_cost";
			string itemKey = "item" + index + "_id";
			string nameKey = "item" + index + "_name";
			string costtype = "costtype_" + index;
            
			Custem_Level_Item levelItem = new Custem_Level_Item();
			// The raw cost is stored here; any discount is applied later, when item_cost is read.
			levelItem.item_cost = data.GetInt (costKey);
			levelItem.item_id = data.GetInt (itemKey);
			if (levelItem.item_id > 0) {
				var buff = buffDic.getBuffById (levelItem.item_id);
				if (buff != null && buff.discount_rate > 0) {
					levelItem.activity = activity;
					levelItem.item_cost_discount_rate = buff.discount_rate;
				}
			}
            
			levelItem.item_name = data.GetString (nameKey);
			levelItem.costtype = data.GetInt (costtype);
			return levelItem;

		}
		
		public void Update(JSONNode data)
		{
			starThresholds.Clear();
			
			star_3_award_type = data.GetString("3staraward_type");
			star_3_award_num = data.GetInt("3staraward_num");
			basic_award_type = data.GetString("basicaward_type");
			basic_award_num = data.GetInt("basicaward_num");
			coin_award = data.GetInt("coin_award");
			best_char = data.GetInt("best_char");
			first_award = data.GetInt("first_award");
			best_award = data.GetInt("best_award");
			energy_award = data.GetInt("energy_award");
			energy = data.GetInt("energy");
			bg = data.GetString("background");
			level = data.GetInt("numid");
			// numid is one-based and is stored zero-based: numid 5 becomes level 4, which is the
			// dictionary key CustomLevelDic uses.
			level -= 1;
			maxtime = data.GetInt("maxtime");
			level_target = data.GetString("targettype");

			prepareItem.Clear();
			prepareItemRetry.Clear();
			stageItem.Clear();

			bossName = data.GetString("bossname");

			levelDifficulty = data.GetInt("difficulty");

			blessOfGodCornerTime = data.GetInt("bless_of_god_cd");

			triggerBlessOfGodCornerTimes = data.GetInt("trigger_bless_of_god_times", 6);

			Custem_Level_Item levelItem = null;
			// Prepare slots 1 to 4; slots with no positive id are dropped, so the list holds 0 to
			// 4 items.
			for (int i = 1; i <= 4; i++)
			{
				levelItem = GetLevelItem(data, i);
				if (levelItem.item_id > 0)
				{
					prepareItem.Add(levelItem);
				}
			}
			
			// The retry list takes slots 11 and 12 first and then slot 3 last.
			for (int i = 11; i <= 12; i++)
			{
				levelItem = GetLevelItem(data, i);
				if (levelItem.item_id > 0)
				{
					prepareItemRetry.Add(levelItem);
				}
			}
			// Slot 3 is parsed again as a new object, so it can appear in both prepareItem and
			// prepareItemRetry without sharing state.
			levelItem = GetLevelItem(data, 3);
			if (levelItem.item_id > 0)
			{
				prepareItemRetry.Add(levelItem);
			}
			
			// Stage slots 5 to 8 read only the id: they get no cost, name, cost type, activity or
			// discount.
			for (int i = 5; i <= 8; i++)
			{
				string itemKey = "item" + i + "_id";

				levelItem = new Custem_Level_Item();
				levelItem.item_id = data.GetInt(itemKey);
				if (levelItem.item_id > 0)
				{
					stageItem.Add(levelItem);
				}
			}
			
			// star2 and star3 are added without checks, so the list count is always either 0 or 3.
			if (data.GetInt("star1") > 0)
			{
				starThresholds.Add(data.GetInt("star1"));
				starThresholds.Add(data.GetInt("star2"));
				starThresholds.Add(data.GetInt("star3"));
			}
			
		}
	}

	/// <summary>
	/// 自定义测卡细节数据类
	/// </summary>
	public class Custem_Level_Item
	{
		//自定义关卡道具配置中有优惠活动配置
		public IActivity activity {
			get;
			set;
		}
		//道具ID
		public int item_id {
			get;
			set;
		}
		//是否在优惠时间
		public bool IsDiscount {
			get {
				
				// Uses local time with strict comparisons, so an item is not discounted at the
				// exact start or end instant.
				DateTime now = DateTime.Now;
				if(activity!=null && activity.start_time<now && activity.over_time > now)
				{
					return true;
				}
				return false;
			}
		}
		//道具原价
		private int _item_cost = 0;
		/// <summary>
		/// A free item costs 0. Otherwise, during the activity window the cost is rounded up after
		/// the discount: 15 at rate 30 gives 15*70/100 = 10.5, which becomes 11.
		/// </summary>
		public int item_cost {
			get {
				if (isFree) {
					return 0;
				}
				if(IsDiscount)
				{
					return Mathf.CeilToInt(_item_cost*(100-item_cost_discount_rate)/100f);
				}
				return _item_cost;
			}
			set {
				_item_cost = value;
			}
		}
		//道具优惠百分比费用
		public int item_cost_discount_rate {
			get;
			set;
		}
		//道具名
		public string item_name {
			get;
			set;
		}
		//道具数量
		public int num {
			get;
			set;
		}
		//道具品质
		public int rare {
			get;
			set;
		}
		//道具图标
        /// <summary>
        /// 道具图标ASSET
        /// </summary>
		public string item_icon {
			get;
			set;
		}
		//道具描述
        /// <summary>
        /// 道具描述ASSET
        /// </summary>
		public string item_desc {
			get;
			set;
		}
		//消耗类型
		public int costtype {
			get;
			set;
		}
		//是否购买道具数据埋点tracking_name
		public string tracking_name {
			get;
			set;
		}

		public bool isFree {
			get;
			set;
		}
	}

	/// <summary>
	/// Holds every CustomLevel keyed by zero-based level and supplies each one with the injected
	/// buff dictionary and activity config.
	/// </summary>
	public class CustomLevelDic : ICustomLevelDic
	{
		private Dictionary< int, ICustomLevel> _customLevels = new Dictionary< int, ICustomLevel>();

		[Inject]
		public IBuffDic buffDic {
			get;
			set;
		}

		[Inject]
		public IActivityConfig activityConfig {
			get;
			set;
		}

		public Dictionary< int, ICustomLevel> customLevels {
			get { return _customLevels; }
		}

		/// <summary>
		/// Replaces the whole dictionary. UpdateTest below keeps existing entries and overwrites
		/// only the levels present in its data.
		/// </summary>
		public void Update(JSONNode data)
		{
			customLevels.Clear();
			
			JSONArray customLevelList = data.GetCollection("content");
			foreach(JSONNode levelData in customLevelList)
			{
				ICustomLevel customLevel = new CustomLevel();
				customLevel.buffDic = buffDic;
				// Every level receives activity 6 from the config before parsing, so its items can
				// pick up discounts.
				customLevel.activity = activityConfig.GetActivity (6);
				
				customLevel.Update(levelData);
				
				// If two entries share a numid, the later one replaces the earlier.
				customLevels[customLevel.level] = customLevel;
			}
		}

		public void UpdateTest(JSONNode data)
		{
			JSONArray customLevelList = data.GetCollection("content");
			foreach(JSONNode levelData in customLevelList)
			{
				ICustomLevel customLevel = new CustomLevel();
				customLevel.buffDic = buffDic;
				customLevel.activity = activityConfig.GetActivity (6);
				
				customLevel.Update(levelData);
				
				customLevels[customLevel.level] = customLevel;
			}
		}
		
		/// <summary>
		/// Only prepare and retry items are re-pointed; stage items are untouched. Items whose buff
		/// has no positive discount keep their previous activity, and discount rates are not
		/// recomputed.
		/// </summary>
		public void UpdateActivityConfig(IActivity activity){
			foreach(int key in customLevels.Keys){
				ICustomLevel node = customLevels [key];
				Custem_Level_Item item = null;
				for(int i = 0; i < node.prepareItem.Count; i++){
					item = node.prepareItem [i];
					IBuff config = buffDic.getBuffById(item.item_id);
					if(config != null && config.discount_rate > 0){
						item.activity = activity;
					}
				}
				for(int i = 0; i < node.prepareItemRetry.Count; i++){
					item = node.prepareItemRetry [i];
					IBuff config = buffDic.getBuffById(item.item_id);
					if(config != null && config.discount_rate > 0){
						item.activity = activity;
					}
				}
				// The level's own activity is replaced for every level, whether or not any of its
				// items are discounted.
				customLevels [key].activity = activity;
			}
		}

		/// <summary>
		/// Expects the zero-based level and returns null when it is absent. The error is logged
		/// only while EditorLoader.isActive is false.
		/// </summary>
		public ICustomLevel GetItemByLevel(int level)
		{
			ICustomLevel customLevel = null;
			customLevels.TryGetValue (level, out customLevel);

			if (!EditorLoader.isActive && customLevel == null) {
				UnityEngine.Debug.LogError ("GetItemByLevel error: not find level id=" + level + " in custom level dictionary !");
			}
			return customLevel;
		}

		/// <summary>
		/// levelNum is one-based, so it is reduced by 1 to match the dictionary keys. Levels that
		/// have no config or no three thresholds keep their existing starThresholds.
		/// </summary>
		public void UpdateLevelListScore(ILevelList levelList)
		{
			for(var i = 0; i < levelList.levels.Count; i++)
			{
				ILevel levelData = levelList.levels[i];
				ICustomLevel levelConfig = null;
				customLevels.TryGetValue (levelData.levelNum - 1, out levelConfig);
				if (levelConfig != null && levelConfig.starThresholds.Count == 3)
				{
					// Re-reads the same entry that TryGetValue found, and assigns that level's
					// threshold list to the level data.
					levelData.starThresholds = customLevels[levelData.levelNum - 1].starThresholds;
				}
			}
		}
	}
}

#endregion
