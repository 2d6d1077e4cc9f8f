/*
 * Runs the event-area part of a world-map activity. It refreshes each shown event map's node,
 * point and star visuals from the player's stars and stored popup records, and recomputes
 * reward-mission progress for the current event map. On a level clear, one of two paths runs. If
 * the current map has new-style activity config, mission progress is rebuilt and saved. Otherwise
 * popup conditions are evaluated: the met ones queue popup pictures, grant mails and direct
 * rewards, and are recorded under user.mapActivityPopupIDs so they are skipped later. All state
 * comes from ModelInstance.Instance, and the class exposes one lazily created instance.
 */
using System;
using System.Collections.Generic;
using Pitaya.Services;
using UnityEngine;
using TorreDor;
using ResultData = Pitaya.Services.EcnomicLawData;

/// <summary>
/// Event-map variant of WorldMapActivity that overrides level-ID mapping, view refresh and
/// clear-reward handling.
/// </summary>
public class WorldMapActivityLevel : WorldMapActivity
{
	/// <summary>
	/// Shared instance returned by getInstance; it is null until the first call.
	/// </summary>
	private static WorldMapActivityLevel _intance;

	/// <summary>
	/// Creates the instance on the first call and returns that same object on every later call.
	/// </summary>
	public static WorldMapActivityLevel getInstance()
	{
		if (_intance == null)
		{
			_intance = new WorldMapActivityLevel();
		}
		return _intance;
	}

	/// <summary>
	/// Level IDs in the event area are the index shifted by EVENT_AREAR_START_LEVEL, so index 3
	/// maps to EVENT_AREAR_START_LEVEL + 3.
	/// </summary>
	public override int getLevelIdByIndex(int indexLevel, IUser userService)
	{
		return indexLevel + LevelType.EVENT_AREAR_START_LEVEL;
	}

	public override void refreshActivity(IPitayaService pitayaService, IActivityConfig activityConfig, IUser userService, IEventWorldMapView view, INewActivityConfigList newActivityConfigList)
	{
		// The base refresh runs first; everything below overlays the event-map specifics on top of
		// it.
		base.refreshActivity(pitayaService, activityConfig, userService, view, newActivityConfigList);
		List<GameObject> currentEventWorldMaps = view.GetCurrentEventWorldMaps();
		int maxShowMapCount = ModelInstance.Instance.acitivtyConfigService.GetMaxShowMapCount();
		// Only the smaller of the configured maximum and the number of loaded maps is processed;
		// for example, a maximum of 5 with 3 maps gives 3.
		int shownMapCount = ((maxShowMapCount >= currentEventWorldMaps.Count) ? currentEventWorldMaps.Count : maxShowMapCount);
		// Range-max level IDs of range conditions that have a stored popup record and whose range
		// is still fully cleared.
		List<int> hasBeenGetRewardLevelIDs = GetHasBeenGetRewardLevelIDs(activityConfig.currentEventMapId);
		// Range-max level IDs of every range condition, cleared or not; only nodes for these IDs
		// get open/close toggling.
		List<int> clearedLevelIDConditionLevelIDs = GetClearedLevelIDConditionLevelIDs(activityConfig.currentEventMapId);
		for (int mapIndex = shownMapCount - 1; mapIndex >= 0; mapIndex--)
		{
			// Child names under "nodes" are read as level offsets; "points" may be absent, which
			// is why each use of it is null-checked.
			Transform nodesRoot = currentEventWorldMaps[mapIndex].transform.Find("nodes");
			Transform pointsRoot = currentEventWorldMaps[mapIndex].transform.Find("points");
			for (int nodeIndex = nodesRoot.childCount - 1; nodeIndex >= 0; nodeIndex--)
			{
				Transform child = nodesRoot.GetChild(nodeIndex);
				// A node named "4" gives level ID EVENT_AREAR_START_LEVEL + 4.
				int levelID = child.name.ToInt(0) + LevelType.EVENT_AREAR_START_LEVEL;
				if (pointsRoot != null)
				{
					// The point with the same name as the node is shown when the level has stars;
					// GetStars is given levelID - 1, the same minus-one offset used with
					// startLevelId elsewhere in this class.
					pointsRoot.transform.Find(child.name).gameObject.SetActive(ModelInstance.Instance.user.GetStars(levelID - 1) > 0);
				}
				bool isClearConditionLevel = clearedLevelIDConditionLevelIDs.Contains(levelID);
				bool hasGotReward = hasBeenGetRewardLevelIDs.Contains(levelID);
				// Only nodes that end a range condition, and that have both "open" and "close"
				// children, switch between the rewarded and unrewarded look.
				if (isClearConditionLevel)
				{
					Transform openNode = child.Find("open");
					Transform closeNode = child.Find("close");
					if (null != openNode && closeNode != null)
					{
						openNode.gameObject.SetActive(hasGotReward);
						closeNode.gameObject.SetActive(!hasGotReward);
						if (pointsRoot != null)
						{
							// This sets the single "star" child found under points, not a per-node
							// star, so the last matching node processed decides its sprite.
							pointsRoot.transform.Find("star").GetComponent<UISprite>().spriteName = ((!hasGotReward) ? "star_gray" : "star_yellow");
						}
					}
				}
			}
			LongChallengeLevelView componentInChildren = currentEventWorldMaps[mapIndex].transform.GetComponentInChildren<LongChallengeLevelView>();
			if (null != componentInChildren)
			{
				componentInChildren.RefreshView();
				// Without new-style config for the current event map, the view's own popup and
				// reward check runs and the long-challenge mission update is skipped for this map.
				if (!newActivityConfigList.IsHasActivityId(ModelInstance.Instance.acitivtyConfigService.currentEventMapId))
				{
					componentInChildren.CheckPopupAndReward();
					continue;
				}
				componentInChildren.CheckBoxState();
				foreach (NewActivityItemConfig item in newActivityConfigList.GetConfigListByActivityId(ModelInstance.Instance.acitivtyConfigService.currentEventMapId))
				{
					// Only type-2 items whose start level, offset by minus one, is a
					// long-challenge level are updated here.
					if (item.type != 2 || !LevelType.IsLongChallengeLevel(item.startLevelId - 1))
					{
						continue;
					}
					// Counts consecutive cleared levels from the start and stops at the first
					// level without stars. With start 11 and end 15, stars on indices 10 and 11
					// but not 12 give a progress of 2.
					int clearedCount = 0;
					for (int levelIndex = item.startLevelId - 1; levelIndex < item.endLevelId; levelIndex++)
					{
						if (ModelInstance.Instance.user.GetStars(levelIndex) <= 0)
						{
							break;
						}
						clearedCount++;
					}
					// The range holds endLevelId - startLevelId + 1 levels. A full clear writes
					// 1000001 only while the mission state is 0, so a mission whose state has
					// moved on is not overwritten.
					if (clearedCount < item.endLevelId - item.startLevelId + 1)
					{
						ModelInstance.Instance.user.activityRewardMissionData.SetMissionData(item.id, clearedCount);
					}
					else if (ModelInstance.Instance.user.activityRewardMissionData.GetMissionState(item.id) == 0)
					{
						ModelInstance.Instance.user.activityRewardMissionData.SetMissionData(item.id, 1000001);
					}
				}
			}
		}
	}

	public override void checkClearLevelReward(ManagedViewEventSignal managedViewEvent, IUser userService, IPitayaService pitayaService, ILevelList levelService, IUIState uiState)
	{
		// After the base check, the popup-condition reward path always runs for this override.
		base.checkClearLevelReward(managedViewEvent, userService, pitayaService, levelService, uiState);
		GetClearEventLevelReward(managedViewEvent, uiState);
	}

	public void CheckClearEventLevelReward(ManagedViewEventSignal managedViewEvent, IUser userService, IPitayaService pitayaService, IUIState uiState, INewActivityConfigList newActivityConfigList)
	{
		// New-style config only rebuilds mission progress and saves it; the popup-condition path
		// is used only when the current map has no such config.
		if (newActivityConfigList.IsHasActivityId(ModelInstance.Instance.acitivtyConfigService.currentEventMapId))
		{
			RefreshActivityRewardProgress(newActivityConfigList);
			ModelInstance.Instance.saveUser.Dispatch(false);
		}
		else
		{
			GetClearEventLevelReward(managedViewEvent, uiState);
		}
	}

	/// <summary>
	/// Rebuilds stored progress for every mission item of the current event map from star data and
	/// serial-level state, then updates reward-count missions from the number of missions done.
	/// </summary>
	private void RefreshActivityRewardProgress(INewActivityConfigList newActivityConfigList)
	{
		IActivityConfig acitivtyConfigService = ModelInstance.Instance.acitivtyConfigService;
		IUser user = ModelInstance.Instance.user;
		int currentEventMapId = acitivtyConfigService.currentEventMapId;
		int clearedLevelCount = 0;
		int totalStars = 0;
		// Sums stars and counts starred levels across the event area; levels with 3, 2 and 0 stars
		// give totalStars 5 and clearedLevelCount 2.
		for (int i = LevelType.EVENT_AREAR_START_LEVEL; i <= LevelType.EVENT_AREAR_MAX_LEVEL; i++)
		{
			int stars = user.GetStars(i);
			if (stars > 0)
			{
				totalStars += stars;
				clearedLevelCount++;
			}
		}
		foreach (NewActivityItemConfig item in newActivityConfigList.GetConfigListByActivityId(currentEventMapId))
		{
			switch (item.type)
			{
			// Type 1 tracks the number of cleared levels against item.levelCount.
			case 1:
				if (clearedLevelCount < item.levelCount)
				{
					user.activityRewardMissionData.SetMissionData(item.id, clearedLevelCount);
				}
				else if (user.activityRewardMissionData.GetMissionState(item.id) == 0)
				{
					user.activityRewardMissionData.SetMissionData(item.id, 1000001);
				}
				break;
			// Type 2 covers serial ranges and plain ranges; long-challenge ranges fall through
			// untouched here, because refreshActivity updates them.
			case 2:
				if (LevelType.IsSerialLevel(item.startLevelId))
				{
					// With time 0 a serial mission completes once: after its id is in the
					// SerialDone list, it is never touched again.
					if (item.time == 0)
					{
						if (user.activityRewardMissionData.GetSerialDone(item.activityId).Contains(item.id))
						{
							break;
						}
						List<int> serialLevelIndices = new List<int>();
						for (int levelIndex = item.startLevelId - 1; levelIndex < item.endLevelId; levelIndex++)
						{
							serialLevelIndices.Add(levelIndex);
						}
						// A serial state of 0 is treated as the whole range being complete. Any
						// other state is looked up among the range's level indices to get the
						// progress; with indices [20, 21, 22] and state 21, the progress is 1.
						int serialLevelState = ModelInstance.Instance.uIState.serialLevel.GetSerialLevelState(serialLevelIndices);
						if (serialLevelState == 0)
						{
							if (user.activityRewardMissionData.GetMissionState(item.id) == 0)
							{
								user.activityRewardMissionData.SetMissionData(item.id, 1000001);
								user.activityRewardMissionData.SetSerialDone(item.activityId, item.id);
							}
						}
						else
						{
							int serialProgress = serialLevelIndices.IndexOf(serialLevelState);
							user.activityRewardMissionData.SetMissionData(item.id, serialProgress);
						}
					}
					else
					{
						// Timed serial missions use done records whose entries HasEarnedAuto reads
						// as "<missionId>_<date>".
						List<string> serialDoneData = user.activityRewardMissionData.GetSerialDoneData(currentEventMapId);
						List<int> serialLevelIndices = new List<int>();
						for (int levelIndex = item.startLevelId - 1; levelIndex < item.endLevelId; levelIndex++)
						{
							serialLevelIndices.Add(levelIndex);
						}
						// If the mission was already earned today and the range is complete, only
						// the state is set to 2, without another reward.
						if (HasEarnedAuto(serialDoneData, item.id, item.preMissionId) && ModelInstance.Instance.uIState.serialLevel.GetSerialLevelState(serialLevelIndices) == 0)
						{
							user.activityRewardMissionData.SetMissionState(item.id, 2);
							Debug.Log("~~~~~worldmapactivity 第二天");
						}
						else if (ModelInstance.Instance.uIState.serialLevel.IsFirstSerialLevelClear(serialLevelIndices[0]))
						{
							user.activityRewardMissionData.SetMissionData(item.id, 0);
						}
						else
						{
							int serialLevelState = ModelInstance.Instance.uIState.serialLevel.GetSerialLevelState(serialLevelIndices);
							if (serialLevelState == 0)
							{
								if (user.activityRewardMissionData.GetMissionState(item.id) == 0)
								{
									user.activityRewardMissionData.SetMissionData(item.id, 1000001);
									user.activityRewardMissionData.SetSerialDone(item.activityId, item.id);
									// With auto serial reward enabled, the mail is granted
									// immediately, the state goes to 2 and today's date is
									// recorded, which lets HasEarnedAuto recognise the mission
									// later that day.
									if (ModelInstance.Instance.settings.autoSerialReward)
									{
										user.AddLocalMail(item.mailId);
										user.activityRewardMissionData.SetMissionState(item.id, 2);
										Debug.Log("~~~~~worldmapactivity 今日完成");
										user.activityRewardMissionData.SetSerialDoneData(item.activityId, item.id, DateTime.Now.ToString("_yyyy-MM-dd"));
										Debug.Log("~~~~~~~~~ add activity serial auto reward : activity id = " + item.activityId + " mission id = " + item.id);
									}
								}
							}
							else
							{
								int serialProgress = serialLevelIndices.IndexOf(serialLevelState);
								user.activityRewardMissionData.SetMissionData(item.id, serialProgress);
							}
						}
					}
				}
				else if (!LevelType.IsLongChallengeLevel(item.startLevelId))
				{
					// Unlike the long-challenge loop, this counts starred levels anywhere in the
					// range without stopping at a gap.
					int starredLevelCount = 0;
					for (int levelIndex = item.startLevelId - 1; levelIndex < item.endLevelId; levelIndex++)
					{
						if (user.GetStars(levelIndex) > 0)
						{
							starredLevelCount++;
						}
					}
					if (starredLevelCount < item.endLevelId - item.startLevelId + 1)
					{
						user.activityRewardMissionData.SetMissionData(item.id, starredLevelCount);
					}
					else if (user.activityRewardMissionData.GetMissionState(item.id) == 0)
					{
						user.activityRewardMissionData.SetMissionData(item.id, 1000001);
					}
				}
				break;
			// Type 4 compares total event-area stars against item.star.
			case 4:
				if (totalStars < item.star)
				{
					user.activityRewardMissionData.SetMissionData(item.id, totalStars);
				}
				else if (user.activityRewardMissionData.GetMissionState(item.id) == 0)
				{
					user.activityRewardMissionData.SetMissionData(item.id, 1000001);
				}
				break;
			// Types 3 and 8 leave stored progress unchanged.
			case 3:
				break;
			case 8:
				break;
			}
		}
		// Reward-count missions are updated after the per-item loop, so their done count is taken
		// from the mission data just written.
		List<NewActivityItemConfig> configListByActivityIdForRewardCount = newActivityConfigList.GetConfigListByActivityIdForRewardCount(currentEventMapId);
		List<NewActivityItemConfig> configListByActivityRewardConfigs = newActivityConfigList.GetConfigListByActivityRewardConfigs(currentEventMapId);
		int doneMissionNum = user.activityRewardMissionData.GetDoneMissionNum(configListByActivityIdForRewardCount);
		foreach (NewActivityItemConfig rewardConfig in configListByActivityRewardConfigs)
		{
			if (doneMissionNum < rewardConfig.rewardCount)
			{
				user.activityRewardMissionData.SetMissionData(rewardConfig.id, doneMissionNum);
			}
			else if (user.activityRewardMissionData.GetMissionState(rewardConfig.id) == 0)
			{
				user.activityRewardMissionData.SetMissionData(rewardConfig.id, 1000001);
			}
		}
	}

	/// <summary>
	/// Returns true when some record for missionid carries a date string at or after today's. For
	/// mission 12, the prefix "12_" matches "12_&lt;date&gt;" but not "120_&lt;date&gt;". An empty
	/// record list returns false.
	/// </summary>
	private bool HasEarnedAuto(List<string> record, int missionid, int preid)
	{
		bool result = false;
		List<string> doneDates = new List<string>();
		foreach (string recordEntry in record)
		{
			if (recordEntry.StartsWith(missionid + "_"))
			{
				// Keeps everything after the first underscore, which is the one following the id.
				doneDates.Add(recordEntry.Substring(recordEntry.IndexOf('_') + 1));
			}
		}
		if (doneDates.Count == 0)
		{
			return false;
		}
		foreach (string doneDate in doneDates)
		{
			// Dates are compared as "yyyy-MM-dd" strings. The fixed-width digits make string order
			// match calendar order.
			if (doneDate.CompareTo(DateTime.Now.ToString("yyyy-MM-dd")) >= 0)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The order matters. Gathering sets isGetFirstReward on each condition, and the popup and
	/// reward steps read it. Saving comes last, so the same conditions are skipped on the next
	/// call.
	/// </summary>
	private void GetClearEventLevelReward(ManagedViewEventSignal managedViewEvent, IUIState uiState)
	{
		List<ActivityConfig.ActivityMapData.PopupCondition> popupCleardConditions = GetPopupCleardConditions();
		OpenPopupViewWithPopupConditions(popupCleardConditions, managedViewEvent, uiState);
		CheckPopupConditionsReward(popupCleardConditions);
		SavePopupConditionsToUserData(popupCleardConditions);
	}

	/// <summary>
	/// Returns popup conditions of the current event map that are newly met, skipping any whose key
	/// is already recorded for this map.
	/// </summary>
	private List<ActivityConfig.ActivityMapData.PopupCondition> GetPopupCleardConditions()
	{
		List<ActivityConfig.ActivityMapData.PopupCondition> clearedConditions = new List<ActivityConfig.ActivityMapData.PopupCondition>();
		IActivityConfig acitivtyConfigService = ModelInstance.Instance.acitivtyConfigService;
		IUser user = ModelInstance.Instance.user;
		int currentEventMapId = acitivtyConfigService.currentEventMapId;
		List<string> hasBeenClearedPopupIDs = GetHasBeenClearedPopupIDs(currentEventMapId);
		ActivityConfig.ActivityMapData activityMapDataByID = acitivtyConfigService.GetActivityMapDataByID(currentEventMapId);
		int clearedLevelCount = 0;
		int totalStars = 0;
		for (int i = LevelType.EVENT_AREAR_START_LEVEL; i <= LevelType.EVENT_AREAR_MAX_LEVEL; i++)
		{
			int stars = user.GetStars(i);
			if (stars > 0)
			{
				totalStars += stars;
				clearedLevelCount++;
			}
		}
		foreach (KeyValuePair<string, ActivityConfig.ActivityMapData.PopupCondition> popupConditionEntry in activityMapDataByID.popupConditions)
		{
			ActivityConfig.ActivityMapData.PopupCondition value = popupConditionEntry.Value;
			int metConditionCount = 0;
			int conditionCount = 0;
			// The key is the popup ID. For serial range conditions, today's date is appended, so
			// those can fire again on each new day.
			string popupKey = value.popupID.ToString();
			if (value.IsPopupConditionType(ActivityConfig.ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange) && LevelType.IsSerialLevel(value.clearedLevelIDRangeMin - 1))
			{
				popupKey += DateTime.Now.ToString("yyyy-MM-dd");
			}
			if (hasBeenClearedPopupIDs.Contains(popupKey))
			{
				continue;
			}
			if (value.IsPopupConditionType(ActivityConfig.ActivityMapData.PopupCondition.ConditionType.ClearedLevelCount))
			{
				if (value.clearedLevelCount <= clearedLevelCount)
				{
					metConditionCount++;
				}
				conditionCount++;
			}
			if (value.IsPopupConditionType(ActivityConfig.ActivityMapData.PopupCondition.ConditionType.CollectionStarsCount))
			{
				if (value.collectionStarsCount <= totalStars)
				{
					metConditionCount++;
				}
				conditionCount++;
			}
			if (value.IsPopupConditionType(ActivityConfig.ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange))
			{
				if (IsClearedAllLevelByRange(value, value.clearedLevelIDRangeMin, value.clearedLevelIDRangeMax))
				{
					metConditionCount++;
				}
				conditionCount++;
			}
			// A condition counts only if it has at least one flagged type and every flagged type
			// is met. With level-count and star flags, where only the level count is met, 1 of 2
			// fails.
			if (conditionCount > 0 && conditionCount == metConditionCount)
			{
				clearedConditions.Add(value);
			}
		}
		return clearedConditions;
	}

	/// <summary>
	/// Queues popup pictures for the met conditions, sets the shared havePopup flag, and opens the
	/// completion popup when any picture is queued.
	/// </summary>
	private void OpenPopupViewWithPopupConditions(List<ActivityConfig.ActivityMapData.PopupCondition> conditions, ManagedViewEventSignal managedViewEvent, IUIState uiState)
	{
		// The shared flag is cleared first, so it reflects only this batch of conditions.
		EventWorldMapMediator.havePopup = false;
		for (int i = 0; i < conditions.Count; i++)
		{
			ActivityConfig.ActivityMapData.PopupCondition popupCondition = conditions[i];
			// First-reward conditions use the first-popup picture instead of the normal one; the
			// direct-popup picture is queued in both cases.
			if (popupCondition.isGetFirstReward)
			{
				if (!string.IsNullOrEmpty(popupCondition.firstPopupPictureFileName))
				{
					uiState.popupComplete.prefixPic.Add(popupCondition.firstPopupPictureFileName);
					EventWorldMapMediator.havePopup = true;
				}
				if (!string.IsNullOrEmpty(popupCondition.directPopupPictureFileName))
				{
					uiState.popupComplete.prefixPic.Add(popupCondition.directPopupPictureFileName);
					EventWorldMapMediator.havePopup = true;
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(popupCondition.popupPictureFileName))
				{
					EventWorldMapMediator.havePopup = true;
					uiState.popupComplete.prefixPic.Add(popupCondition.popupPictureFileName);
				}
				if (!string.IsNullOrEmpty(popupCondition.directPopupPictureFileName))
				{
					uiState.popupComplete.prefixPic.Add(popupCondition.directPopupPictureFileName);
					EventWorldMapMediator.havePopup = true;
				}
			}
		}
		// The check reads the whole prefixPic list, so pictures queued before this call also
		// trigger the dispatch.
		if (uiState.popupComplete.prefixPic.Count > 0)
		{
			managedViewEvent.Dispatch("!ShowPopupComplete");
		}
	}

	/// <summary>
	/// Grants the first-reward mail and direct-reward lists, or the normal lists, depending on the
	/// flag that IsClearedAllLevelByRange set during gathering.
	/// </summary>
	private void CheckPopupConditionsReward(List<ActivityConfig.ActivityMapData.PopupCondition> conditions)
	{
		_ = ModelInstance.Instance.user;
		for (int i = 0; i < conditions.Count; i++)
		{
			ActivityConfig.ActivityMapData.PopupCondition popupCondition = conditions[i];
			if (popupCondition.isGetFirstReward)
			{
				AddRewardMails(popupCondition.firstRewardMailsID);
				AddDirectPopupReward(popupCondition.firstdirectPopupRewardID);
			}
			else
			{
				AddRewardMails(popupCondition.rewardMailsID);
				AddDirectPopupReward(popupCondition.directPopupRewardID);
			}
		}
	}

	/// <summary>
	/// Each entry is parsed as a reward ID; a non-numeric entry is logged and skipped, and the
	/// other entries are still processed.
	/// </summary>
	private void AddDirectPopupReward(List<string> rewardID)
	{
		foreach (string rewardIDText in rewardID)
		{
			if (int.TryParse(rewardIDText, out var result))
			{
				IReward itemByID = ModelInstance.Instance.rewardDic.GetItemByID(result);
				OnReceiveAwardWithConfirm(itemByID);
			}
			else
			{
				Log.Error("ActiivtyConfig GetPopupConditionInfo error: invalid rewardID.");
			}
		}
	}

	/// <summary>
	/// Applies one reward to the user by its type, saves the user, and shows the common confirm
	/// view when requested. The only call in this class passes no flag, so showConfirm stays false
	/// there.
	/// </summary>
	private void OnReceiveAwardWithConfirm(IReward reward, bool showConfirm = false)
	{
		IUser user = ModelInstance.Instance.user;
		IPitayaService pitayaService = ModelInstance.Instance.pitayaService;
		ICommonConfirm commonConfirmContext = ModelInstance.Instance.commonConfirmContext;
		ILocalizationService localizationService = ModelInstance.Instance.localizationService;
		ManagedViewEventSignal managedViewEvent = ModelInstance.Instance.managedViewEvent;
		IGachaItemDic gachaItemDic = ModelInstance.Instance.gachaItemDic;
		SaveUserSignal saveUser = ModelInstance.Instance.saveUser;
		UpdateEventShopCurrency updateEventCurrency = ModelInstance.Instance.updateEventCurrency;
		IBuyBoostsEnvironment buyBoostsEnvironment = ModelInstance.Instance.buyBoostsEnvironment;
		BuyBoostsSignal buyBoost = ModelInstance.Instance.buyBoost;
		IBoostPurchase boostPurchase = ModelInstance.Instance.boostPurchase;
		int rewardAmount = reward.num;
		// Negative amounts are used as positive, so -5 grants 5.
		if (rewardAmount < 0)
		{
			rewardAmount = -rewardAmount;
		}
		if (reward.type == 0)
		{
			// Type 0 is capped at 999, so 1500 grants 999. The change is synced with the source
			// tag "MailR" plus the reward id.
			if (rewardAmount > 999)
			{
				rewardAmount = 999;
			}
			ResultData resultData = user.HandleCurrency(rewardAmount, false, "MailR" + reward.id, 1L);
			pitayaService.syncEcnomicLaw(resultData, "MailR" + reward.id);
		}
		else if (reward.type == 1)
		{
			user.energy += rewardAmount;
		}
		else if (reward.type == 4)
		{
			user.friendPoint += rewardAmount;
		}
		else if (reward.type == 5)
		{
			user.friendPoint += rewardAmount;
		}
		else if (reward.type == 2)
		{
			ResultData resultData = user.HandleCoin(0, 0, rewardAmount);
			pitayaService.syncEcnomicLaw(resultData, "MailR" + reward.id);
		}
		else if (reward.type == 3)
		{
			user.gachaData.gachaTicket += rewardAmount;
		}
		else if (Reward.IsSpecialTicket(reward.type))
		{
			user.gachaData.AddSpeiciTicket(reward.type, rewardAmount);
		}
		else if (reward.type == 21 || reward.type == 81 || reward.type == 78)
		{
			user.eventShopData.AddEventCurrency(reward.type, rewardAmount);
			updateEventCurrency.Dispatch();
		}
		else if (reward.type == 7)
		{
			user.add_heart_limit += rewardAmount;
		}
		else if (reward.type == 9)
		{
			user.avatarHeart += rewardAmount;
		}
		else if (reward.type == 10)
		{
			user.reviveTicket += rewardAmount;
		}
		else if (RewardHelper.IsInfiniteHeart(reward.type))
		{
			int infiniteHeartMinutes = ModelInstance.Instance.infiniteItemList.GetInfiniteHeartMinutes(reward.type);
			user.AddInfiniteHeartEndDateTime(infiniteHeartMinutes);
		}
		else if (RewardHelper.IsAvatarHead(reward.type))
		{
			// Heads and banners show their own confirm view, so the flag is cleared to avoid a
			// second dispatch at the end.
			showConfirm = false;
			if (reward.type > 10000)
			{
				// Types above 10000 are passed whole; smaller ones keep only the last three
				// digits, so 1005 becomes head 5.
				user.AddGiftDHead(reward.type);
			}
			else
			{
				user.AddGiftHead(reward.type % 1000);
			}
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText(reward.desc_key);
			commonConfirmContext.icon = reward.icon;
			commonConfirmContext.num = rewardAmount;
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = 1;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		else if (RewardHelper.IsAvatarBanner(reward.type))
		{
			showConfirm = false;
			if (!user.totalBanners.Contains(reward.type.ToString()))
			{
				user.totalBanners.Add(reward.type.ToString());
			}
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText(reward.desc_key);
			commonConfirmContext.icon = reward.icon;
			commonConfirmContext.num = rewardAmount;
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = 1;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		else if (reward.type == 8)
		{
			// reward.item holds the avatar item ID; int.Parse throws if it is not numeric. The
			// item is added only if it is not already owned and has a theme pool.
			int avatarItemID = int.Parse(reward.item);
			List<int> allItems = user.gachaData.GetAllItems();
			if (avatarItemID > 0 && !allItems.Contains(avatarItemID))
			{
				int themeIDByID = gachaItemDic.GetThemeIDByID(avatarItemID);
				if (themeIDByID >= 0)
				{
					user.gachaData.AddGachaItemOfPool(themeIDByID, avatarItemID);
				}
				else
				{
					Debug.LogError("Mail avatar item has no pool ,item id is " + avatarItemID);
				}
			}
		}
		else if (reward.type > 100)
		{
			// The boost purchase is dispatched with no completion handler and the reward type cast
			// to BoostType.
			buyBoostsEnvironment.completeHandler = null;
			boostPurchase.type = (BoostType)reward.type;
			buyBoost.Dispatch(rewardAmount, false);
		}
		// The user is saved after every reward type, including types that match no branch.
		saveUser.Dispatch(false);
		if (showConfirm)
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText(reward.desc_key);
			commonConfirmContext.icon = reward.icon;
			commonConfirmContext.num = rewardAmount;
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = 1;
			managedViewEvent.Dispatch("!ShowCommonView");
		}
	}

	/// <summary>
	/// Adds each mail as a local mail unless its reward is a head or banner the user already owns.
	/// </summary>
	private void AddRewardMails(List<string> mails)
	{
		IUser user = ModelInstance.Instance.user;
		for (int i = 0; i < mails.Count; i++)
		{
			string mailID = mails[i];
			if (!HasDuplicateHeadOrBanner(mailID))
			{
				user.AddLocalMail(mailID);
			}
		}
	}

	/// <summary>
	/// Returns false when the mail or its reward cannot be found. A banner is checked by its type
	/// string in totalBanners, and a head by type % 1000 in the gift head list.
	/// </summary>
	private bool HasDuplicateHeadOrBanner(string mailID)
	{
		LocalMailData mailByID = ModelInstance.Instance.localMailDic.GetMailByID(mailID);
		if (mailByID == null)
		{
			return false;
		}
		IReward itemByID = ModelInstance.Instance.rewardDic.GetItemByID(mailByID.reward_id);
		if (itemByID == null)
		{
			return false;
		}
		if (RewardHelper.IsAvatarBanner(itemByID.type))
		{
			return ModelInstance.Instance.user.totalBanners.Contains(itemByID.type.ToString());
		}
		if (RewardHelper.IsAvatarHead(itemByID.type))
		{
			return ModelInstance.Instance.user.GetGiftHeadList().Contains(itemByID.type % 1000);
		}
		return false;
	}

	/// <summary>
	/// Records each condition's key for the current event map and saves once after the loop. The
	/// key must be built exactly as in GetPopupCleardConditions, or the condition would be gathered
	/// again.
	/// </summary>
	private void SavePopupConditionsToUserData(List<ActivityConfig.ActivityMapData.PopupCondition> conditions)
	{
		IUser user = ModelInstance.Instance.user;
		IActivityConfig acitivtyConfigService = ModelInstance.Instance.acitivtyConfigService;
		for (int i = 0; i < conditions.Count; i++)
		{
			ActivityConfig.ActivityMapData.PopupCondition popupCondition = conditions[i];
			// Creates and stores the map's list on first use, so later conditions in the same loop
			// reuse it.
			if (!user.mapActivityPopupIDs.TryGetValue(acitivtyConfigService.currentEventMapId, out var value))
			{
				value = new List<string>();
				user.mapActivityPopupIDs.Add(acitivtyConfigService.currentEventMapId, value);
			}
			string popupKey = popupCondition.popupID.ToString();
			if (popupCondition.IsPopupConditionType(ActivityConfig.ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange) && LevelType.IsSerialLevel(popupCondition.clearedLevelIDRangeMin - 1))
			{
				popupKey += DateTime.Now.ToString("yyyy-MM-dd");
			}
			// A key that is already present is logged and not added a second time.
			if (value.Contains(popupKey))
			{
				Debug.LogError("WorldMapActivityLevel SavePopupConditionsToUserData error: has added popup id=" + popupCondition.popupID);
			}
			else
			{
				value.Add(popupKey);
			}
		}
		ModelInstance.Instance.saveUser.Dispatch(false);
	}

	/// <summary>
	/// Returns the live stored list for the map. When none is stored, it returns a new empty list
	/// that is not added to user data.
	/// </summary>
	private List<string> GetHasBeenClearedPopupIDs(int activityType)
	{
		ModelInstance.Instance.user.mapActivityPopupIDs.TryGetValue(activityType, out var value);
		if (value == null)
		{
			value = new List<string>();
		}
		return value;
	}

	/// <summary>
	/// Collects the range-max level ID of each recorded popup whose condition is a level-ID range
	/// that is still fully cleared. Keys without matching config are skipped.
	/// </summary>
	private List<int> GetHasBeenGetRewardLevelIDs(int activityType)
	{
		IActivityConfig acitivtyConfigService = ModelInstance.Instance.acitivtyConfigService;
		_ = ModelInstance.Instance.user;
		List<int> rewardLevelIDs = new List<int>();
		List<string> hasBeenClearedPopupIDs = GetHasBeenClearedPopupIDs(activityType);
		for (int i = 0; i < hasBeenClearedPopupIDs.Count; i++)
		{
			ActivityConfig.ActivityMapData.PopupCondition popupConditionInfo = acitivtyConfigService.GetPopupConditionInfo(activityType, hasBeenClearedPopupIDs[i]);
			if (popupConditionInfo != null && popupConditionInfo.IsPopupConditionType(ActivityConfig.ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange) && IsClearedAllLevelByRange(popupConditionInfo, popupConditionInfo.clearedLevelIDRangeMin, popupConditionInfo.clearedLevelIDRangeMax))
			{
				rewardLevelIDs.Add(popupConditionInfo.clearedLevelIDRangeMax);
			}
		}
		return rewardLevelIDs;
	}

	/// <summary>
	/// Returns the range-max level ID of every range condition for the map, or an empty list when
	/// the map has no condition info.
	/// </summary>
	private List<int> GetClearedLevelIDConditionLevelIDs(int activityType)
	{
		List<int> levelIDs = new List<int>();
		Dictionary<string, ActivityConfig.ActivityMapData.PopupCondition> popupConditionsInfo = ModelInstance.Instance.acitivtyConfigService.GetPopupConditionsInfo(activityType);
		if (popupConditionsInfo != null)
		{
			foreach (KeyValuePair<string, ActivityConfig.ActivityMapData.PopupCondition> popupConditionEntry in popupConditionsInfo)
			{
				if (popupConditionEntry.Value.IsPopupConditionType(ActivityConfig.ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange))
				{
					levelIDs.Add(popupConditionEntry.Value.clearedLevelIDRangeMax);
				}
			}
		}
		return levelIDs;
	}

	/// <summary>
	/// Checks level indices from minLevelID - 1 through maxLevelID - 1; min 5 and max 7 check
	/// indices 4, 5 and 6. Serial ranges also write isGetFirstReward onto conditionInfo.
	/// </summary>
	private bool IsClearedAllLevelByRange(ActivityConfig.ActivityMapData.PopupCondition conditionInfo, int minLevelID, int maxLevelID)
	{
		IUser user = ModelInstance.Instance.user;
		bool result = true;
		if (LevelType.IsSerialLevel(minLevelID - 1))
		{
			bool isGetFirstReward = false;
			// The serial loop does not stop at the first uncleared level, because it must also
			// find any first-clear level in the range.
			for (int i = minLevelID - 1; i < maxLevelID; i++)
			{
				if (!ModelInstance.Instance.uIState.serialLevel.IsSerialLevelClear(i))
				{
					result = false;
				}
				if (ModelInstance.Instance.uIState.serialLevel.IsFirstSerialLevelClear(i))
				{
					isGetFirstReward = true;
				}
			}
			conditionInfo.isGetFirstReward = isGetFirstReward;
		}
		else
		{
			// A non-serial range fails at the first index without stars.
			for (int j = minLevelID - 1; j < maxLevelID; j++)
			{
				if (user.GetStars(j) <= 0)
				{
					result = false;
					break;
				}
			}
		}
		return result;
	}
}
