/*
 * Tracks daily online-time rewards: a counter per mission id, the date of the last daily reset,
 * and the current and last claimed mission ids. AddMissionSecond increments the counters of
 * unclaimed missions and mirrors one value into PlayerPrefs, and CheckIsNewDay resets everything
 * once the server date moves forward. The reset date is saved as "year?dayOfYear?dayOfWeek".
 */
using System;
using System.Collections.Generic;

using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;
namespace TorreDor{

	//在线收集的数据格式
	public class KeepOnLineData {
		private const string Mission_DONE_DATA = "OnLine_DATA";
		private const string Mission_FRESH_TIME = "FRESH_TIME";
		private const string CURRENT_ID = "CURRENT_ID";
		private const string HASGOT_ID = "HASGOT_ID";
		public Dictionary<int, int> missionDoneData = new Dictionary<int, int> ();
		
		public int freshYear = 0;
		public int freshDayOfYear = 0;
		public int freshDayOfWeek = 0;
		public int currentId;
		public int hasGotId;
		/// <summary>
		/// realtimeSinceStartup of the last check that got past the 10-second throttle; it is not
		/// saved.
		/// </summary>
		private float lastCheckTime = float.NegativeInfinity;
		
		public void Update (JSONNode data) {
			//星期位属于新字段
			freshDayOfWeek = 0;
			missionDoneData = JSON.Deserialize<Dictionary<int , int>>(data.GetString(Mission_DONE_DATA, null));
			currentId = data.GetInt(CURRENT_ID, 0);
			hasGotId = data.GetInt(HASGOT_ID, 0);
			
			// A missing value gives "0?0?0"; the first two parts must be integers or int.Parse
			// throws.
			string[] datesString = data.GetString(Mission_FRESH_TIME, "0?0?0").Split('?');
			freshYear = int.Parse(datesString[0]);
			freshDayOfYear = int.Parse(datesString[1]);
			
			if(datesString.Length > 2)
				freshDayOfWeek = int.Parse(datesString[2]);
		}
		
		public void SetMissionData(int Mission_id , int data )
		{
			missionDoneData[Mission_id] = data;
		}
		
		
		public void AddMissionSecond( IOnLineActivityConfigList missionConfigs)
		{
			bool hasUpdate = false;
			// A mission with no entry is only set to 0 here, so its counting starts on the next
			// call; only missions with an id above hasGotId count up: with hasGotId 2, mission 3
			// counts and missions 1 and 2 do not.
			foreach (OnLineItemConfig config in missionConfigs.DailyMissionConfigs)
			{
				if(missionDoneData.ContainsKey(config.id))
				{
					if(hasGotId < config.id)
					{
						missionDoneData[config.id] += 1;
						//本地保存的时间，用于app被关闭或是遭遇杀机时需要进行补偿在线时间
						if(!hasUpdate)
						{
							// Only the first counted mission's value per call is written to
							// KEEPONLINESTATE.
							PlayerPrefs.SetInt("KEEPONLINESTATE",missionDoneData[config.id]);
							hasUpdate = true;
						}
					}
				}
				else
				{
					missionDoneData[config.id] = 0 ;
				}
			}
		}
		
		public int GetMissionData(int Mission_id )
		{
			if(missionDoneData.ContainsKey(Mission_id))
			{
				return missionDoneData[Mission_id];
			}
			else
			{
				// Reading an unknown id also stores a 0 entry for it, so a later Export includes
				// it.
				missionDoneData[Mission_id] = 0 ;
				return 0;
			}
		}
		
		public bool CheckIsNewDay(IOnLineActivityConfigList missionConfigs)
		{	
			IList<OnLineItemConfig> dailyMissionConfigs = missionConfigs.AllDailyMissionConfigs;
			
			/*1,如果切换的时间小于10秒，不再显示该活动的变化数据，用户不需要看到数据变化*/
			if(Time.realtimeSinceStartup - lastCheckTime < 10f)
			{
				return false;
			}
			lastCheckTime = Time.realtimeSinceStartup;
			DateTime nowDate = ModelInstance.Instance.pitayaService.nowDate;
			// The saved day of week is pushed to the config even when no reset follows.
			missionConfigs.dayOfWeek = freshDayOfWeek;//重置星期
			
			/*2.判断时间是同一天，就不需要再判断活动状态*/
			int dayOfYear = nowDate.DayOfYear;
			int year = nowDate.Year;
			// A reset happens only when the date moves forward: a saved day 100 and today 101 in
			// the same year resets, an earlier or equal day in that year does not, and an earlier
			// year never does.
			if(dayOfYear <= freshDayOfYear && year == freshYear)
			{
				return false;
			}else if(year < freshYear)//非特殊情况下，应该服务器返回的是下一年，这里只是存在本地数据保持原样  其实存在返回，当天的任务才会完成
			{
				return false;
			}
			
			//天数不一样时，重置hasgotID, 和 当天可领取活动ID, 和 当天活动完成次数
			freshDayOfYear = nowDate.DayOfYear;
			freshYear = nowDate.Year;
			freshDayOfWeek = (int)nowDate.DayOfWeek;
			missionConfigs.dayOfWeek = freshDayOfWeek;//设置活动星期
			
			// Resets every mission in AllDailyMissionConfigs, not only the ones AddMissionSecond
			// walks.
			foreach(OnLineItemConfig config in dailyMissionConfigs)
			{
				SetMissionData(config.id, 0);
			}
			
			this.currentId = 0;
			this.hasGotId = 0;
			
			//记录免费道具在线时间，新的一天的时间进行刷新
			PlayerPrefs.SetInt("KEEPONLINESTATE", 0);
			
			return true;
		}
		
		public IDictionary<string, string> Export () {
			Dictionary<string, string> map = new Dictionary<string, string> ();
			
			map[Mission_DONE_DATA] = JSON.Serialize(missionDoneData);
			// The field order must match the split order in Update.
			map[Mission_FRESH_TIME] = freshYear + "?" + freshDayOfYear + "?" + freshDayOfWeek;
			map[CURRENT_ID] = currentId.ToString();
			map[HASGOT_ID] = hasGotId.ToString();
			return map;
		}	
		
	}
}
