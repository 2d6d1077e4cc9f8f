/*
 * Stores a player's activity mission progress in four dictionaries. They are loaded from, and
 * exported as, JSON strings under the same four keys. Each mission's int value packs a state and a
 * parameter as state * 1000000 + param. The state and parameter getters, both reward counters and
 * GetReadyToRewardMissionIds all decode that packing. Serial and long-challenge records are
 * per-activity string lists, and serial completions also keep a per-activity list of mission ids.
 * GetMissionData stores 0 for an unknown id, so plain reads can add entries that Export then
 * writes.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class ActivityRewardMissionData
	{
		public Dictionary<int, int> missionDoneData = new Dictionary<int, int>();

		public Dictionary<int, List<string> > serialDoneData = new Dictionary<int, List<string>>();//date

		public Dictionary<int, List<string> > longChallengeDoneDate = new Dictionary<int, List<string>>();//date

		public Dictionary<int, List<int> > serialDone = new Dictionary<int, List<int>>();

		private float lastCheckTime = 0;

		/// <summary>
		/// Each key replaces its whole dictionary only when the key is present. Absent keys leave
		/// the current data untouched, so a partial node updates only some of the four
		/// dictionaries.
		/// </summary>
		public void Update(JSONNode data)
		{
			if (data.HasKey("activity_mission"))
				missionDoneData = JSON.Deserialize<Dictionary<int, int>>(data.GetString("activity_mission", null));

			if (data.HasKey("activity_serial_data"))
				serialDoneData = JSON.Deserialize<Dictionary<int, List<string>>>(data.GetString("activity_serial_data", null));

			if (data.HasKey("activity_long_data"))
				longChallengeDoneDate = JSON.Deserialize<Dictionary<int, List<string>>>(data.GetString("activity_long_data", null));

			if (data.HasKey("activity_serial_done_data"))
				serialDone = JSON.Deserialize<Dictionary<int, List<int>>>(data.GetString("activity_serial_done_data", null));
		}


		/// <summary>
		/// A missing activity returns a new empty list that is not stored, so adding to it records
		/// nothing; SetSerialDone is the way to record a completion.
		/// </summary>
		public List<int> GetSerialDone(int activityid)
		{
			List<int> ret = null;
			serialDone.TryGetValue (activityid, out ret);
			if (ret == null) {
				ret = new List<int> ();
			}
			return ret;
		}

		/// <summary>
		/// Creates the activity's list on first use and skips a mission id already in it, so
		/// repeated calls keep one entry.
		/// </summary>
		public void SetSerialDone(int activityid, int missionid)
		{
			if(!serialDone.ContainsKey(activityid))
				serialDone.Add(activityid, new List<int>());
			if(!serialDone[activityid].Contains(missionid))
				serialDone[activityid].Add(missionid);
		}

		public List<string> GetSerialDoneData(int id)
		{
			List<string> ret = null;
			serialDoneData.TryGetValue (id, out ret);
			if (ret == null) {
				ret = new List<string>();
			}
			return ret;
		}

		/// <summary>
		/// Each entry is the mission id concatenated with the date text, e.g. mission 12 with date
		/// text "_d" gives "12_d". An identical entry is stored only once.
		/// </summary>
		public void SetSerialDoneData(int activityid, int missionid, string date)
		{
			if(!serialDoneData.ContainsKey(activityid))
				serialDoneData.Add(activityid, new List<string>());
			if(!serialDoneData[activityid].Contains(missionid + date))
				serialDoneData[activityid].Add(missionid + date);
		}

		/// <summary>
		/// Appends the mission id followed by yesterday's local date in "_yyyy-MM-dd" form. Unlike
		/// SetSerialDoneData, it does not check for an existing entry.
		/// </summary>
		public void SetSerialDoneDataYestoday(int activityid, int missionid)
		{
			if(!serialDoneData.ContainsKey(activityid))
				serialDoneData.Add(activityid, new List<string>());
			serialDoneData [activityid].Add (missionid + DateTime.Now.AddDays (-1).ToString ("_yyyy-MM-dd"));
		}

		public List<string> GetLongDoneData(int id)
		{
			List<string> ret = null;
			longChallengeDoneDate.TryGetValue (id, out ret);
			if (ret == null) {
				ret = new List<string>();
			}
			return ret;
		}

		/// <summary>
		/// Stores only the mission id as text, with no duplicate check.
		/// </summary>
		public void SetLongDoneData(int activityid, int missionid)
		{
			if(!longChallengeDoneDate.ContainsKey(activityid))
				longChallengeDoneDate.Add(activityid, new List<string>());
			longChallengeDoneDate[activityid].Add(missionid.ToString());
		}


		/// <summary>
		/// Collects ids whose state is exactly 1, meaning values from 1000000 through 1999999.
		/// Every key read already exists, so GetMissionData never inserts while the dictionary is
		/// being enumerated.
		/// </summary>
		public List<int> GetReadyToRewardMissionIds()
		{
			List<int> missionIds = new List<int>();

			foreach (var p in missionDoneData)
			{
				var missionValue = GetMissionData(p.Key);
				if (missionValue >= 1000000 && missionValue < 2000000)
				{
					missionIds.Add(p.Key);
				}
			}
			return missionIds;
		}

		/// <summary>
		/// Sets the mission data.
		/// </summary>
		/// <param name="Mission_id">Mission identifier.</param>
		/// <param name="data">Data.</param>
		public void SetMissionData(int Mission_id, int data)
		{
			missionDoneData[Mission_id] = data;
		}

		public void RemoveMissionData(int Mission_id)
		{
			if (missionDoneData.ContainsKey (Mission_id)) {
				missionDoneData.Remove (Mission_id);
			}
		}

		/// <summary>
		/// Keeps the low six digits and replaces the state. For example, value 1000005 set to state
		/// 2 becomes 5 + 2000000 = 2000005.
		/// </summary>
		public void SetMissionState(int Mission_id, int state)
		{
			SetMissionData (Mission_id, GetMissionData (Mission_id) % 1000000 + (state * 1000000));
		}

		/// <summary>
		/// Integer division yields the state, e.g. 2000005 gives 2; GetMissionParam's remainder of
		/// the same value gives 5.
		/// </summary>
		public int GetMissionState(int Mission_id)
		{
			return (GetMissionData (Mission_id) / 1000000);
		}

		public int GetMissionParam(int Mission_id)
		{
			return (GetMissionData (Mission_id) % 1000000);
		}

		/// <summary>
		/// An unknown id is stored as 0 (state 0, param 0) before returning, so every lookup leaves
		/// an entry behind.
		/// </summary>
		public int GetMissionData(int Mission_id)
		{
			if (missionDoneData.ContainsKey(Mission_id))
			{
				return missionDoneData[Mission_id];
			}
			else
			{
				missionDoneData[Mission_id] = 0;
				return 0;
			}
		}

		/// <summary>
		/// 获得可领取的任务的数量
		/// </summary>
		/// <returns>The reward count.</returns>
		public int GetRewardCount(IList<NewActivityItemConfig>missionList)
		{
			int count = 0;
			int missionValue = 0;

			foreach (var mission in missionList)
			{
				missionValue = GetMissionData (mission.id);
				if (missionValue >= 1000000 && missionValue < 2000000)
				{
					count ++;
				}
			}

			return count;
		}

		public void ResetMissionData()
		{
			missionDoneData = new Dictionary<int, int>();
		}

		/// <summary>
		/// Counts missions with state 1 or higher, so claimable missions and those in later states
		/// both count.
		/// </summary>
		public int GetDoneMissionNum(IList<NewActivityItemConfig>missionList)
		{
			int count = 0;

			foreach (var mission in missionList)
			{
				if (GetMissionData (mission.id) >= 1000000)
				{
					count ++;
				}
			}

			return count;
		}

		/// <summary>
		/// Uses the same four keys that Update reads.
		/// </summary>
		public IDictionary<string, string> Export()
		{
			return new Dictionary<string, string>()
			{
				{ "activity_mission", JSON.Serialize(missionDoneData) },
				{ "activity_serial_data", JSON.Serialize(serialDoneData) },
				{ "activity_long_data", JSON.Serialize(longChallengeDoneDate) },
				{ "activity_serial_done_data", JSON.Serialize(serialDone) },
			};
		}
	}

}
