/*
 * Builds the daily event map, where each node has a normal and a special level id and the node
 * picked by the server's weekday is today's special one. refreshActivity runs after the base
 * refresh. It rebuilds the node list from the first map, works out both ids for each node, sets
 * the special index, stamps the daily refresh time and sends star progress to the view. Level ids
 * and node indexes convert both ways through the two helpers in the shop region.
 */
using System.Collections.Generic;
using UnityEngine;
using TorreDor;

public class WorldMapActivitySpecialLevel : WorldMapActivity {
    [System.Serializable]
    public class LevelInfo {
        public GameObject Target;
        [HideInInspector]
        public int levelIdNormal = 0;
        [HideInInspector]
        public int levelIdSpecial = 0;
	}

#region Variable
    /// <summary>
    /// Holds exactly LevelType.EVENT_LEVEL_COUNT entries after a refresh, and entries keep a null
    /// Target when the map has fewer nodes.
    /// </summary>
    protected List<LevelInfo> _LevelsInfo = new List<LevelInfo>();
    
	private readonly string KEY_BOX_NORMAL = "BoxNormal";
	private readonly string KEY_BOX_SPECIAL = "BoxSpecial";
	private readonly string KEY_CLEAR_ALL_LEVEL = "ClearAllLevel";

    /// <summary>
    /// Weekday number from GetWeekOfIndex less one, 0 for Monday through 6 for Sunday, as an index
    /// into _LevelsInfo.
    /// </summary>
    protected int _SpecialLevelIndex = 0;
#endregion
#region Instance
	private static WorldMapActivitySpecialLevel _intance = null;
	/// <summary>
	/// Lazily creates one shared instance on the first call and returns it on every later call.
	/// </summary>
	public static WorldMapActivitySpecialLevel getInstance() {
		if (_intance == null) {
			_intance = new WorldMapActivitySpecialLevel();
		}
		return _intance;
	}
#endregion

#region implement WorldMapActivity
    public override void refreshActivity(Pitaya.Services.IPitayaService pitayaService, IActivityConfig activityConfig, IUser userService, IEventWorldMapView view, INewActivityConfigList newActivityConfigList) {
        base.refreshActivity(pitayaService, activityConfig, userService, view, newActivityConfigList);
        // Only the first loaded map is searched, and if its nodes child is missing the earlier
        // list is kept unchanged.
        var root = _currentMap[0].transform.Find("nodes");
        if(root == null) {
            Log.Info("RefreshActivity error: not find root node !");
            return;
        }
        int j = 0;
        _LevelsInfo.Clear();
        for (int i = 0; i < LevelType.EVENT_LEVEL_COUNT; ++i) {
            _LevelsInfo.Add(new LevelInfo());
        }
        // Nodes are named 1, 2, 3 and so on, and the scan stops at the first missing name, so a
        // gap leaves every later node out of this setup.
        for (;;) {
            var target = root.transform.Find((j + 1).ToString());
            if(target == null) {
                break;
            }
            if(j < _LevelsInfo.Count) {
                _LevelsInfo[j].Target = target.gameObject;
                _LevelsInfo[j].levelIdNormal = _getLevelIdByIndex(j, false);
                _LevelsInfo[j].levelIdSpecial = _getLevelIdByIndex(j, true);
            } else {
                // Nodes past the level count get no entry and are hidden instead.
                target.gameObject.SetActive(false);
            }
            ++j;
        }

		int iWeek = GetWeekOfIndex(pitayaService.serverDate.DayOfWeek);

		if (_LevelsInfo.Count < 7) {
			Log.Error ("_LevelsInfo length is not enough !");
			return;
		}
        _SpecialLevelIndex = iWeek - 1;
        bool bCheckActivityTime = false;
        // A stored time of zero or less means there has been no refresh yet. Otherwise only a
        // change of calendar day counts, so repeated refreshes on one day keep the first stamp.
        if (userService.lActivityLevelLastRefreshTime <= 0) {
            bCheckActivityTime = true;
        }else {
            var old = System.DateTime.FromBinary(userService.lActivityLevelLastRefreshTime);
            if (old.Year != pitayaService.serverDate.Year ||
                old.Month != pitayaService.serverDate.Month ||
                old.Day != pitayaService.serverDate.Day) {
                bCheckActivityTime = true;
            }
        }
        if (bCheckActivityTime) {
            userService.lActivityLevelLastRefreshTime = pitayaService.serverDate.ToBinary();
            Log.Info("RefreshActivity: delete local save activity config");
        }
		refreshStarCountMax(userService, activityConfig, view);
        setSpecialFlag(userService);
    }

    /// <summary>
    /// Returns the normal level id for the node. The node marked special today yields 0, and so
    /// does an index outside the list, which is also logged.
    /// </summary>
    public override int getLevelIdByIndex(int indexLevel, IUser userService) {
		int levelId = 0;
	    if (indexLevel < 0 || indexLevel > _LevelsInfo.Count - 1) {
	        Log.Error("_getLevelIdByIndex error: out of _LevelsInfo Range indexLevel=" + indexLevel);
	        return levelId;
	    }

		bool isSpecialLevel = (indexLevel == _SpecialLevelIndex);
		if(!isSpecialLevel) {
			levelId = _LevelsInfo[indexLevel].levelIdNormal;
        }
        return levelId;
    }

    public override void checkClearLevelReward(ManagedViewEventSignal managedViewEvent, IUser userService, Pitaya.Services.IPitayaService pitayaService, ILevelList levelService, IUIState uiState) {
		base.checkClearLevelReward(managedViewEvent, userService, pitayaService, levelService, uiState);
		if(_LevelsInfo.Count == 0) {
			return;
		}

		bool isNeedBreakRosk = false;
        int mapId = ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        var data = ModelInstance.Instance.acitivtyConfigService.GetActivityMapDataByID(mapId);
        if(data == null) {
            TorreDor.Log.Error("WorldMapActivitySpecialLevel checkClearLevelReward error: can't get activit config by event map id=" + mapId);
            return;
        }

		if(levelService.currentLevelIndex == _LevelsInfo[_SpecialLevelIndex].levelIdSpecial) {
            int iWeek = GetWeekOfIndex(pitayaService.serverDate.DayOfWeek);
			int levelInexIndex = _getIndexByLevelId(levelService.currentLevelIndex, true);
			if(iWeek - 1 == levelInexIndex) {
				isNeedBreakRosk = true;
			}
		} else {
			isNeedBreakRosk = true;
		}
	}
#endregion
    #region common
    /// <summary>
    /// Reports LevelType.EVENT_LEVEL_COUNT as the node total along with one star value per reached
    /// node. A count of zero or less is reported as 0 with an empty star list.
    /// </summary>
    protected void refreshStarCountMax(IUser userService, IActivityConfig activityConfig, IEventWorldMapView view) {
		int countMax = LevelType.EVENT_LEVEL_COUNT;
	    var startsTotal = new List<int>();
		if(countMax <= 0) {
			countMax = 0;
		}else {
			startsTotal = _getActivityLevelStartsList(userService);
		}
		view.UpdateLevelProgress(countMax, startsTotal.ToArray(), userService.newLevelIndex, activityConfig.eventJumpLevel);
    }
    
    protected void setSpecialFlag(IUser userService) {

    }
    #endregion
    #region shop
    /// <summary>
    /// The id is the event start level plus the index, with special ids in a second block after the
    /// normal ones. If the start were 100 and the count 7, index 2 gives 102 as normal and 109 as
    /// special.
    /// </summary>
    protected int _getLevelIdByIndex(int index, bool isSpecialLevel) {
        int levelId = 0;
        if(index < 0 || index > _LevelsInfo.Count - 1) {
            Log.Error("_getLevelIdByIndex error: out of _LevelsInfo Range index=" + index);
            return levelId;
        }

        levelId =  LevelType.EVENT_AREAR_START_LEVEL + index;
        if(isSpecialLevel) {
            levelId += LevelType.EVENT_LEVEL_COUNT;
        }
        return levelId;
    }
    /// <summary>
    /// Reverses _getLevelIdByIndex: with the same numbers, 109 as special gives index 2. An index
    /// outside the list is logged and turned into 0, so callers can't tell it apart from the first
    /// node.
    /// </summary>
    protected int _getIndexByLevelId(int levelId, bool isSpecialLevel) {
        int index = 0;
        index = levelId - LevelType.EVENT_AREAR_START_LEVEL;
        if(isSpecialLevel) {
            index -= LevelType.EVENT_LEVEL_COUNT;
        }

        if(index < 0 || index > _LevelsInfo.Count - 1) {
            Log.Error("_getLevelIdByIndex error: out of _LevelsInfo Range index=" + index);
            index = 0;
        }
        return index;
    }

    protected List<int> _getActivityLevelStartsList(IUser userService) {
		List<int> startsTotal = new List<int>();
		// maxEventLevelIndex counts from EVENT_BASE_LEVEL, so the gap up to the event area start
		// is taken off to get the number of reached nodes, capped at the level count. At zero or
		// less the list is empty.
		int tempLevel = LevelType.EVENT_AREAR_START_LEVEL - LevelType.EVENT_BASE_LEVEL;
		int saveLevelIndex = userService.maxEventLevelIndex - tempLevel;
		saveLevelIndex = saveLevelIndex < LevelType.EVENT_LEVEL_COUNT ? saveLevelIndex : LevelType.EVENT_LEVEL_COUNT;
		
		for(int i=0;i<saveLevelIndex;++i){
			int indexKeySpecial = i + LevelType.EVENT_LEVEL_COUNT;
			int indexKeyNormal = i;
			int nStarNomarl = userService.GetStars(indexKeyNormal + LevelType.EVENT_AREAR_START_LEVEL);
			int nStarSpecial = userService.GetStars(indexKeySpecial + LevelType.EVENT_AREAR_START_LEVEL);
			// Keeps the better result of the node's two levels, for example 2 stars on normal and
			// 3 on special records 3.
			startsTotal.Add(System.Math.Max(nStarNomarl, nStarSpecial));
		}
		return startsTotal;
    }

    /// <summary>
    /// Maps Monday to 1 through Sunday to 7. The final return only covers values outside the
    /// DayOfWeek members.
    /// </summary>
    private int GetWeekOfIndex(System.DayOfWeek dayOfWeek) {
        switch (dayOfWeek) {
            case System.DayOfWeek.Monday: {
                return 1;
            }
            case System.DayOfWeek.Tuesday: {
                return 2;
            }
            case System.DayOfWeek.Wednesday: {
                return 3;
            }
            case System.DayOfWeek.Thursday: {
                return 4;
            }
            case System.DayOfWeek.Friday: {
                return 5;
            }
            case System.DayOfWeek.Saturday: {
                return 6;
            }
            case System.DayOfWeek.Sunday: {
                return 7;
            }
        }
        return 1;
    }
    #endregion
}
