/*
 * Sets up the treasure event maps: each loaded map gets its own list of level nodes, trimmed to
 * the event level count, and the view gets one star count per level across the event area. Level
 * ids are just the area start level plus the node index, with no special variant. There is one
 * treasure box per map, silver on the first and gold on the second, and setTreasureBox shows
 * either its closed child or its open child.
 */
using System.Collections.Generic;
using UnityEngine;
using TorreDor;

public class WorldMapActivityTreasure : WorldMapActivity {
	/// <summary>
	/// Scene nodes of one map, in node-number order.
	/// </summary>
	public class LevelInfo {
		public List<GameObject> ListTarget = new List<GameObject>();
	}
	
	public enum TreasureBoxType {
		SilverBox,
		GoldBox,
	}
	
	public enum TreasureBoxStatus {
		Close,
		Open,
	}

#region Variable
	private List<LevelInfo> _listLevelInfo = new List<LevelInfo>();

	
	private readonly string KEY_BOX_SILVER = "SilverBox";
	private readonly string KEY_BOX_GOLD = "GoldBox";
#endregion
	/// <summary>
	/// Returns 0 while no EventWorldMapView exists in the scene. Otherwise the index is offset from
	/// the event area start, so index 0 is the first event level.
	/// </summary>
	public override int getLevelIdByIndex(int indexLevel, IUser userService) {
        var map = GameObject.FindObjectOfType<EventWorldMapView>();
        if (map == null) {
            return 0;
        }
        return LevelType.EVENT_AREAR_START_LEVEL + indexLevel;
    }
#region Instance
	private static WorldMapActivityTreasure _instance = null;
	/// <summary>
	/// Lazily creates one shared instance on the first call and returns it on every later call.
	/// </summary>
	public static WorldMapActivityTreasure getInstance() {
		if (_instance == null) {
			_instance = new WorldMapActivityTreasure();
		}
		return _instance;
	}
#endregion


#region implement WorldMapActivity
	public override void refreshActivity(Pitaya.Services.IPitayaService pitayaService, IActivityConfig activityConfig, IUser userService, IEventWorldMapView view, INewActivityConfigList newActivityConfigList) {
		base.refreshActivity(pitayaService, activityConfig, userService, view, newActivityConfigList);
		var isn = WorldMapActivityTreasure.getInstance ();
		
		GameObject node = GameObject.Find("EventWorldMapViewPortrait(Clone)");
		List<GameObject> rootList = _currentMap;
		if (rootList.Count == 0) {
			Debug.LogError ("refreshActivity error: not find map, please check your find path");
			return;
		}

		// The list filled here belongs to the shared instance from getInstance, not necessarily to
		// the object this method runs on.
		isn._listLevelInfo.Clear ();
		
		for (int i = 0; i < rootList.Count; ++i) {
			var node_ = rootList [i];
			LevelInfo levelInfo = new LevelInfo ();
			
			// Collects nodes/1, nodes/2 and onward until the first missing number.
			levelInfo.ListTarget = _findGameObjectByFormatString (node_, "nodes/{0}");
			
			// Walks backwards so each RemoveAt only drops the tail and leaves the indexes still to
			// visit in place. With a count of 7 and 9 nodes, nodes 8 and 9 are hidden and dropped.
			for (int j = levelInfo.ListTarget.Count-1; j >= LevelType.EVENT_LEVEL_COUNT; --j) {
				levelInfo.ListTarget [j].gameObject.SetActive (false);
				levelInfo.ListTarget.RemoveAt (j);
			}
			isn._listLevelInfo.Add (levelInfo);
		}
		
		refreshStarCountMax(userService, activityConfig, view);
	}

	public override void checkClearLevelReward(ManagedViewEventSignal managedViewEvent, IUser userService, Pitaya.Services.IPitayaService pitayaService, ILevelList levelService, IUIState uiState) {
		base.checkClearLevelReward(managedViewEvent, userService, pitayaService, levelService, uiState);
		
		int levelRealIndex = levelService.currentLevelIndex;
	    int mapId = ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        var data = ModelInstance.Instance.acitivtyConfigService.GetActivityMapDataByID(mapId);
        // Without map data for the current event map id, the check logs and stops.
        if(data == null) {
            TorreDor.Log.Error("WorldMapActivityTreasure checkClearLevelReward error: can't get activit config by event map id=" + mapId);
            return;
        }
	}
#endregion

#region common
	protected void refreshStarCountMax(IUser userService, IActivityConfig activityConfig, IEventWorldMapView view) {
		int countMax = LevelType.EVENT_LEVEL_COUNT;
		// Only a negative count is clamped, and zero passes through unchanged.
		if (countMax < 0) {
			countMax = 0;
		}
		List<int> startsTotal = _getActivityLevelStartsList (userService);

		view.UpdateLevelProgress(countMax, startsTotal.ToArray(), userService.newLevelIndex, activityConfig.eventJumpLevel);
    }

	/// <summary>
	/// Both states are switched off before one is switched on, so exactly one shows after a valid
	/// call. The gold box needs at least two loaded maps.
	/// </summary>
	protected void setTreasureBox(TreasureBoxType type, TreasureBoxStatus status) {
		Transform treasureBox = null;
		switch (type) {
		case TreasureBoxType.SilverBox:
			treasureBox = _currentMap[0].transform.Find("TreasureBox");
			break;
		case TreasureBoxType.GoldBox:
			treasureBox = _currentMap[1].transform.Find("TreasureBox");
			break;
		default:
			Debug.LogError("setTreasureBox error: unsupport type=" + type);
			break;
		}
		
		if (treasureBox == null) {
			Debug.LogError("not find treasure box, please check your find path\ntype=" + type + " status=" + status);
			return;
		}
		Transform close = treasureBox.Find ("Close");
		Transform open = treasureBox.Find ("Open");
		if (close == null || open == null) {
			Debug.LogError ("not find treasure close or open status, please check your find path");
			return;
		}
		
		close.gameObject.SetActive (false);
		open.gameObject.SetActive (false);
		switch (status) {
		case TreasureBoxStatus.Close:
			close.gameObject.SetActive (true);
			break;
		case TreasureBoxStatus.Open:
			open.gameObject.SetActive (true);
			break;
		default:
			Debug.LogError("setTreasureBox error: unsupport status=" + status);
			break;
		}
	}
#endregion

#region shop
	/// <summary>
	/// Reads stars for every level from the area start to the area max inclusive, so if those were
	/// 100 and 104 the result has five entries in level order.
	/// </summary>
	private static List<int> _getActivityLevelStartsList(IUser userService) {
		List<int> startsTotal = new List<int>();
		int indexBegin = LevelType.EVENT_AREAR_START_LEVEL;
		int indexMax = LevelType.EVENT_AREAR_MAX_LEVEL;
		int indexCountMax = indexMax - indexBegin + 1;
		for(int i = 0; i < indexCountMax; ++i) {
			int indexKey = i;
			int nStarNomarl = userService.GetStars(indexKey + LevelType.EVENT_AREAR_START_LEVEL);
			startsTotal.Add(nStarNomarl);
		}
		return startsTotal;
    }
    
    /// <summary>
    /// Tries format with beginIndex, then beginIndex + 1 and so on, and stops at the first name
    /// that doesn't resolve, so a gap ends the list early.
    /// </summary>
    private static List<GameObject> _findGameObjectByFormatString(GameObject root, string format, int beginIndex = 1) {
        var foundObjects = new List<GameObject>();
        int index = beginIndex;
        for (;;) {
            var target = root.transform.Find(string.Format(format, index));
            if(target == null) {
                break;
            }
            foundObjects.Add(target.gameObject);
            ++index;
        }
        return foundObjects;
    }
#endregion
}
