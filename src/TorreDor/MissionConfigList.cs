/*
 * Sorts mission rows from the JSON "content" array into regular, united and daily lists, and
 * indexes them by id and by goalType. Update holds back rows flagged isServerControl or
 * isServerUnited in pending lists. They enter the indexes only when UpdateFromServer receives the
 * matching activity, so UpdateFromServer must follow Update, and a later Update discards what it
 * added. UpdateFromServer can also set num_up_rate on loaded missions. The dayOfWeek property
 * selects which day's daily list and all-done id the getters return.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor
{

	public class MissionConfigList : IMissionConfigList, IUpdateable
	{
    public List<IMissionConfig> MissionConfigs
    {
        get
        {
            return _missionConfigs;
        }
    }

    public List<IMissionConfig> UnitedMissions
    {
        get
        {
            return _unitedMissionConfigs;
        }
    }

    public List<IMissionConfig> AllDailyMissionConfigs
    {
        get
        {
            return _allDailyMissionConfigs;
        }
    }

    /// <summary>
    /// Keys 0 to 6 exist only after Update has run. A dayOfWeek outside that range throws
    /// KeyNotFoundException.
    /// </summary>
    public List<IMissionConfig> DailyMissionConfigs
    {
        get
        {
            return _dailyMissionConfigs[dayOfWeek];
        }
    }

    /// <summary>
    /// An entry exists only for days that have a missionType 2 mission; any other day throws
    /// KeyNotFoundException.
    /// </summary>
    public int missionAllDoneId
    {
        get
        {
            return _missionAllDoneIdDic[dayOfWeek];
        }
    }

    /// <summary>
    /// The constructor sets it to 1, and nothing here checks it against the 0–6 range.
    /// </summary>
    public int dayOfWeek
    {
        get;
        set;
    }

    List<IMissionConfig> _missionConfigs = new List<IMissionConfig>();
    List<IMissionConfig> _unitedMissionConfigs = new List<IMissionConfig>();
    List<IMissionConfig> _allDailyMissionConfigs = new List<IMissionConfig>();
    /// <summary>
    /// Maps a day of the week to its missionType 2 mission id; the last one seen for a day wins.
    /// </summary>
    Dictionary<int, int> _missionAllDoneIdDic = new Dictionary<int, int>();
    Dictionary<int, IMissionConfig> _missionDic = new Dictionary<int, IMissionConfig>();
    /// <summary>
    /// Maps goalType to missions; the lists that GetMissionListByType hands out are these same
    /// objects.
    /// </summary>
    Dictionary<int, List<IMissionConfig>> _missionTypes = new Dictionary<int, List<IMissionConfig>>();
    Dictionary<int, List<IMissionConfig>> _dailyMissionConfigs = new Dictionary<int, List<IMissionConfig>>();
    /// <summary>
    /// Update holds these here until UpdateFromServer releases them.
    /// </summary>
    List<IMissionConfig> _serverCheckMissionActivitys = new List<IMissionConfig>();
    List<IMissionConfig> _serverCheckUnitedActivitys = new List<IMissionConfig>();

    public MissionConfigList()
    {
        dayOfWeek = 1;
    }

    /// <summary>
    /// Unknown ids fall back to the blank MissionConfig that Update stores under key 0.
    /// </summary>
    public IMissionConfig GetMission(int id)
    {
        if (_missionDic.ContainsKey(id))
        {
            return _missionDic[id];
        }
        return _missionDic[0];
    }

    void SortMission(IMissionConfig mission)
    {
        int key = mission.goalType;
        if (!_missionTypes.ContainsKey(key))
        {
            _missionTypes[key] = new List<IMissionConfig>();
        }
        _missionTypes[key].Add(mission);
    }

    /// <summary>
    /// Stores the empty list it creates for an unknown type, so a caller keeping that list sees
    /// missions SortMission adds later, until Update clears the index.
    /// </summary>
    public List<IMissionConfig> GetMissionListByType(int type)
    {
        if (!_missionTypes.ContainsKey(type))
        {
            _missionTypes[type] = new List<IMissionConfig>();
        }
        return _missionTypes[type];
    }

    /// <summary>
    /// Keeps only missionType 1 or 2 whose own dayOfWeek is in 0–6. The local dayOfWeek hides the
    /// property, so the list's current day plays no part here.
    /// </summary>
    void AddDailyMissionConfigs(IMissionConfig mission)
    {

        int missionType = mission.missionType;
        if (missionType != 1 && missionType != 2)
        {
            return;
        }

        int dayOfWeek = mission.dayOfWeek;
        if (dayOfWeek < 0 || dayOfWeek > 6)
        {
            return;
        }

        _allDailyMissionConfigs.Add(mission);
        _dailyMissionConfigs[dayOfWeek].Add(mission);

        if (missionType == 2)
        {
            _missionAllDoneIdDic[dayOfWeek] = mission.id;
        }

    }

    /// <summary>
    /// Clears every index and pending list, recreates empty day lists 0–6 and puts a blank
    /// MissionConfig under id 0 before parsing. When a row has both flags set to 1, the
    /// server-control flag takes priority.
    /// </summary>
    public void Update(JSONNode data)
    {

        _missionConfigs.Clear();
        _unitedMissionConfigs.Clear();

        _dailyMissionConfigs.Clear();
        for (int i = 0; i < 7; i ++)
        {
            _dailyMissionConfigs[i] = new List<IMissionConfig>();
        }
        _allDailyMissionConfigs.Clear();
        _missionDic.Clear();
        _missionTypes.Clear();
        // This is the fallback for GetMission; a parsed mission with id 0 replaces it.
        _missionDic[0] = new MissionConfig();
        _serverCheckMissionActivitys.Clear();
        _serverCheckUnitedActivitys.Clear();

        foreach (JSONNode missionData in data.GetCollection("content"))
        {
            IMissionConfig mission = new MissionConfig();
            mission.Update(missionData);
            if (mission.isServerControl == 1)
            {
                _serverCheckMissionActivitys.Add(mission);
            }
            else if (mission.isServerUnited == 1)
            {
                _serverCheckUnitedActivitys.Add(mission);
            }
            else
            {
                AddMission(mission);
            }
        }

    }

    public void UpdateFromServer(IActivity activity)
    {

        // Releases every pending server-controlled mission at once and empties the pending list,
        // so a repeated call adds nothing.
        if (activity.type == (int)ActivityType.CheckMissionConfigActivityOpen)
        {
            for (int i = 0; i < _serverCheckMissionActivitys.Count; i++)
            {
                AddMission(_serverCheckMissionActivitys[i]);
            }
            _serverCheckMissionActivitys.Clear();

        }
        else if (activity.type == (int)ActivityType.RewardNumRateUp)
        {
            // arg is comma-separated: the first token is the rate and the rest are mission ids.
            // Example: "150,3,7" sets num_up_rate to 150 on missions 3 and 7. Ids that are not
            // loaded are logged as errors.
            string[] idstrs = activity.arg.Split(new char[] { ',' });
            if (idstrs.Length == 0)
            {
                Debug.LogError("RewardDic UpdateFromServer error: no arg !");
                return;
            }
            int num_up_rate = idstrs[0].ToInt();
            for (int i = 1; i < idstrs.Length; i++)
            {
                int id = idstrs[i].ToInt();
                if (_missionDic.ContainsKey(id))
                {
                    _missionDic[id].num_up_rate = num_up_rate;
                }
                else
                {
                    Debug.LogError("MissionConfigList UpdateFromServer error: ActivityType.RewardNumRateUp not have missinon id=" + id);
                }
            }
        }
        else if (activity.type == (int)ActivityType.UniteActivity)
        {
            // Adds each pending united mission whose id, as a string, equals one token exactly, so
            // "12,15" adds missions 12 and 15. Unmatched missions are dropped when the pending
            // list is cleared.
            if (!string.IsNullOrEmpty(activity.arg))
            {
                string[] idstrs = activity.arg.Split(new char[] { ',' });
                for(int i = 0; i < _serverCheckUnitedActivitys.Count; i ++)
                {
                    for(int j = 0; j < idstrs.Length; j ++)
                    {
                        if(_serverCheckUnitedActivitys[i].id.ToString().Equals(idstrs[j]))
                        {
                            AddMission(_serverCheckUnitedActivitys[i]);
                            break;
                        }
                    }
                }
            }
            _serverCheckUnitedActivitys.Clear();
        }
    }

    /// <summary>
    /// A mission that is neither united nor type 0 goes to AddDailyMissionConfigs, which may skip
    /// it, but it is still indexed by goalType and by id.
    /// </summary>
    void AddMission(IMissionConfig mission)
    {
        if (mission.missionType == 0 && mission.isServerUnited == 0)
        {
            _missionConfigs.Add(mission);
        }
        else if (mission.isServerUnited == 1)
        {
            _unitedMissionConfigs.Add(mission);
        }
        else
        {
            AddDailyMissionConfigs(mission);
        }
        SortMission(mission);
        _missionDic[mission.id] = mission;
    }
}
}
