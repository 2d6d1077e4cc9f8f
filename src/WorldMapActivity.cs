/*
 * Base class for world-map activity behaviour, kept as a static instance that must be installed
 * with setInstance before getInstance, which otherwise logs an error and returns null.
 * refreshActivity caches the current event map objects, calls updateStartLevelId, then sends the
 * default progress and per-level stars to the view. Its virtual members return defaults for
 * subclasses to override.
 */
using Pitaya.Services;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;
public class WorldMapActivity
{
	private static WorldMapActivity _instance;

	public static void setInstance(WorldMapActivity instance)
	{
		_instance = instance;
	}

	public static WorldMapActivity getInstance()
	{
		if (_instance == null)
		{
			TorreDor.Log.Error("forget call setInstance before !", "");
		}
		return _instance;
	}
	public virtual void refreshActivity(IPitayaService pitayaService, IActivityConfig activityConfig, IUser userService, IEventWorldMapView view, INewActivityConfigList newActivityConfigList)
	{
		_currentMap = view.GetCurrentEventWorldMaps();
		updateStartLevelId(activityConfig);
		updateLevelProgressDefault(activityConfig, userService, view);
	}
	public virtual int getLevelIdByIndex(int indexLevel, IUser userService)
	{
		return 0;
	}
	public virtual void checkClearLevelReward(ManagedViewEventSignal managedViewEvent, IUser userService, IPitayaService pitayaService , ILevelList levelService , IUIState uiState)
	{
		
	}
	protected List<GameObject> _currentMap = new List<GameObject>();
    private void updateLevelProgressDefault(IActivityConfig activityConfig, IUser userService, IEventWorldMapView view)
    {
			//使用默认的activity进度。
			int eventAreaStartLevel = LevelType.EVENT_AREAR_START_LEVEL - LevelType.EVENT_BASE_LEVEL;
			//索引较大的是在10000基础上累积，此处需要处理一下。
			if (eventAreaStartLevel >= 11000)
				eventAreaStartLevel -= 10000;
			// Progress is the count of levels reached past the area start: with start 200 and
			// maxEventLevelIndex 215, progress is 15 and the stars of indexes 200 through 214 are
			// sent. A value of zero or less sends 0 with an empty star list.
			int progress = userService.maxEventLevelIndex - eventAreaStartLevel;
			List<int> starList = new List<int>();
			if (progress <= 0)
			{
				progress = 0;
			}
			else
			{
				for (int i = eventAreaStartLevel; i < userService.maxEventLevelIndex; i++)
				{
					starList.Add(userService.eventLevelStars[i]);
				}
			}
			view.UpdateLevelProgress(progress, starList.ToArray(), userService.newLevelIndex, activityConfig.eventJumpLevel);
		}
	public static void updateStartLevelId(IActivityConfig activityConfig)
	{
	}
}
