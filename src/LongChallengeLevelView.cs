/*
 * Runs one chapter of a consecutive-clear challenge on the event map, made of a star-gated door, a
 * row of level nodes and a reward box. A chapter counts as unlocked once the user's
 * dicLongChallengeLevelProgress holds its config conditionID, and IsUnlocked checks that key
 * everywhere. A door click adds the key when the stars collected across the event area reach
 * unlockNeedStars. RefreshView first advances the stored progress past levels that already have
 * stars, then redraws the door and nodes. RefresProgress registers each chapter level as opened,
 * which OnClickLevelNode needs before it starts a level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 连续通关挑战活动的单个章节视图
/// </summary>
public class LongChallengeLevelView : MonoBehaviour
{
    #region PROPERTITE

    /// <summary>
    /// Together with the current event map id this selects the chapter's config entry, and it is
    /// copied into currentChallengeID when a level starts.
    /// </summary>
    public int longchallengeID = 1;   //第几个长连续挑战关卡

    public GameObject PanelTips;
    public GameObject PanelLevels;
    public GameObject BoxLocked;
    public GameObject BoxOpened;
    public UILabel labelCollectionStarsCount;

    /// <summary>
    /// Animator state names used with PlayDoorAnimation: the prompt plays when enough stars are
    /// collected, the opening state plays on unlock, and the click state plays when stars are
    /// short.
    /// </summary>
    private readonly string DOOR_PROMPT_CLICK_STATE = "prompt_click";
    private readonly string DOOR_OPENING_STATE = "map_1_mini_lock_star_fly";
    private readonly string DOOR_OPENED_STATE = "map_1_mini_lock_gone";
    private readonly string DOOR_CLICK_STATE = "map_1_mini_lock_click";

    public Animator animatorDoor;

    #endregion

    /// <summary>
    /// The earlier chapter on the map; its cached node count offsets this chapter's index into the
    /// shared levels array, so with 5 nodes before it, this chapter's node 0 reads levels[5].
    /// </summary>
    public LongChallengeLevelView prevChallengeView;

    public void PlayDoorAnimation(string animationName)
    {
        animatorDoor.Play(animationName);
    }

    /// <summary>
    /// 点击门的回调
    /// </summary>
    public void OnClickDoorCallBack()
    {
        bool isUnlocked = IsUnlocked();
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpInfo = GetConditionInfo();
        int tmpCurrentActivityId = TorreDor.ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        if (tmpInfo == null)
        {
            TorreDor.Log.Info("LongChallengeLevelView OnClickDoorCallBack error: not found condition information by id=" + tmpCurrentActivityId);
            return;
        }
        // Already unlocked, so nothing more happens; this also keeps the Dictionary.Add below from
        // receiving a duplicate key, which would throw.
        if (TorreDor.ModelInstance.Instance.user.dicLongChallengeLevelProgress.ContainsKey(tmpInfo.conditionID))
        {
            return;
        }
        int tmpCount = GetCollectionStarsCount();
        if (tmpCount >= tmpInfo.unlockNeedStars)
        {
            // Starting progress is minLevelID - 1, the same minus-one conversion this class
            // applies to every config level id before GetStars; for example minLevelID 31 stores
            // 30.
            TorreDor.ModelInstance.Instance.user.dicLongChallengeLevelProgress.Add(tmpInfo.conditionID, tmpInfo.minLevelID - 1);
            PlayDoorAnimation(DOOR_OPENING_STATE);
            TorreDor.ModelInstance.Instance.saveUser.Dispatch(false);
            // Registers the chapter's levels as opened so that OnClickLevelNode accepts them right
            // after unlocking.
            RefresProgress();
        }
        else
        {
            PlayDoorAnimation(DOOR_CLICK_STATE);
            // ShowTip only builds a tip when PanelTips has no child yet, so repeated clicks don't
            // stack tips.
            ShowTip(tmpCount, tmpInfo.unlockNeedStars);
        }
    }

    /// <summary>
    /// 点击关卡节点的回调
    /// </summary>
    public void OnClickLevelNode()
    {
        // -1 means the chapter is still locked and has no stored progress.
        int tmpCurrentProgressLevelID = GetCurrentProgressLevelID();
        if(tmpCurrentProgressLevelID < 0)
        {
            //没有已解锁的关卡可以挑战
            return;
        }

        int tmpLevelID = tmpCurrentProgressLevelID;
        TorreDor.ILevelList levelListService = TorreDor.ModelInstance.Instance.levelListService;
        TorreDor.ISettings settingService = TorreDor.ModelInstance.Instance.settings;
        TorreDor.IUser userService = TorreDor.ModelInstance.Instance.user;
        TorreDor.ManagedViewEventSignal managedViewEvent = TorreDor.ModelInstance.Instance.managedViewEvent;
        TorreDor.CurrentLevelIndexChangedSignal signal_changed_level = TorreDor.ModelInstance.Instance.currentLevelIndexChanged;

        //检查关卡是否已解锁
        if (!TorreDor.ModelInstance.Instance.levelListService.longchallengeOpenedLevelIDs.ContainsKey(tmpLevelID))
        {
            TorreDor.Log.Info("LongChallengeLevelView OnClickLevelNode error: unopened level id=" + tmpLevelID);
            // The shared confirm context is reset and filled with the unopened-level text, then
            // !ShowCommonView displays it.
            TorreDor.ICommonConfirm parameter = TorreDor.ModelInstance.Instance.commonConfirmContext;
            TorreDor.ILocalizationService localizationService = TorreDor.ModelInstance.Instance.localizationService;
            parameter.Reset();
            parameter.descLabel = localizationService.GetText("unopened_longchallenge_level");
            parameter.icon = "waitnewlevel";
            parameter.state = CommonConfirm.State.showDesc;
            managedViewEvent.Dispatch("!ShowCommonView");
            return;
        }
        else if (userService.GetStars(tmpLevelID) > 0)
        {
            // The progress level only has stars when UpdateCleardProgress stopped at its cap of
            // maxLevelID - 1, which means the chapter's last level is already played.
            TorreDor.Log.Info("LongChallengeLevelNode OnClickLevelNode: has played level id=" + tmpLevelID);
            return;
        }
        // These fields are set before the two dispatches so that listeners of the level-changed
        // and start signals read this chapter's level, challenge and map.
        levelListService.currentLevelIndex = tmpLevelID;
        levelListService.currentChallengeID = longchallengeID;
        levelListService.currentChallengeMapID = GetCurrentMapID();
        signal_changed_level.Dispatch();
        managedViewEvent.Dispatch("!StartLevel");
    }

    /// <summary>
    /// Reads the trailing digits of the parent's name: for "Map12" the backward scan passes '2' and
    /// '1', stops at 'p' at index 2, and parses from index 3 to give 12. A missing parent or a name
    /// made only of digits logs an error and returns 0.
    /// </summary>
    private int GetCurrentMapID()
    {
        int tmpResult = 0;
        Transform parent = transform.parent;
        if (parent == null)
        {
            Debug.LogError("LongChallengeLevelView GetCurrentMapID error: missing parnet, this name=" + name);
        }
        else
        {
            int tmpIndexNumBegin = -1;
            for (int i = parent.name.Length - 1; i >= 0; --i)
            {
                if (false == char.IsDigit(parent.name[i]))
                {
                    tmpIndexNumBegin = i + 1;
                    break;
                }
            }
            if (tmpIndexNumBegin < 0)
            {
                Debug.LogError("LongChallengeLevelView GetCurrentMapID error: parent name not 'Map?', this name=" + name);
            }
            else
            {
                tmpResult = parent.name.Substring(tmpIndexNumBegin).ToInt();
            }
        }
        return tmpResult;
    }

    /// <summary>
    /// 刷新视图，门的动画播放、星星数量限制显示等
    /// </summary>
    public void RefreshView()
    {
        // Progress is advanced first so that the node states drawn by RefresProgress reflect
        // levels cleared since the last refresh.
        UpdateCleardProgress();
        // The door object is shown only while the chapter is locked.
        animatorDoor.gameObject.SetActive(!IsUnlocked());
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpInfo = GetConditionInfo();
        if (GetCollectionStarsCount() >= tmpInfo.unlockNeedStars)
        {
            PlayDoorAnimation(DOOR_PROMPT_CLICK_STATE);
        }
        // The label shows the stars required to unlock the chapter, not the stars collected.
        labelCollectionStarsCount.text = tmpInfo.unlockNeedStars.ToString();
        RefresProgress();
    }

    /// <summary>
    /// The box shows as opened only when every level in the chapter's min..max range has stars.
    /// </summary>
    public void CheckBoxState()
    {
        bool clearedAllProgressLevels = IsClearedAllProgressLevels();
        BoxOpened.SetActive(clearedAllProgressLevels);
        BoxLocked.SetActive(!clearedAllProgressLevels);
    }

    public void CheckPopupAndReward()
    {
        bool clearedAllProgressLevels = IsClearedAllProgressLevels();
        BoxOpened.SetActive(clearedAllProgressLevels);
        BoxLocked.SetActive(!clearedAllProgressLevels);
        if (!clearedAllProgressLevels)
        {
            //没有清理所有进度条关卡，跳过
            return;
        }

        int currentActivityId = TorreDor.ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        TorreDor.LongChallengeConfig.LongChallengeInfo info = GetConditionInfo();
        if (info == null)
        {
            return;
        }
        if (info.reawrdMailIDs.IsNullOrEmpty())
        {
            Debug.LogError("LongChallengeLevelView CheckPopupAndReward error: no reward mail id");
            return;
        }
        // Ids of conditions whose reward was already given for this activity; the popup and mails
        // below happen once per condition.
        var hasBeenClearedPopupIDList = GetHasBeenClearedPopupIDs(currentActivityId);
        if (!hasBeenClearedPopupIDList.Contains(info.conditionID))
        {
            // The popup and the mails come before the condition is recorded below, so a later call
            // within the same activity skips both.
            OpenPopupViewWithPopupConditions(info);
            for (int i = 0; i < info.reawrdMailIDs.Length; i++)
            {
                Debug.Log("mail id=" + info.reawrdMailIDs[i]);
                TorreDor.ModelInstance.Instance.user.AddLocalMail(info.reawrdMailIDs[i]);
            }
            List<string> tmpList = null;
            // GetHasBeenClearedPopupIDs returns a list that isn't stored when the key is absent,
            // so a list is created and stored here before the id is appended.
            if (TorreDor.ModelInstance.Instance.user.mapLongChallengeLevelPopopIDs.TryGetValue(currentActivityId, out tmpList) == false)
            {
                tmpList = new List<string>();
                TorreDor.ModelInstance.Instance.user.mapLongChallengeLevelPopopIDs.Add(currentActivityId, tmpList);
            }
            if (!tmpList.Contains(info.conditionID))
            {
                tmpList.Add(info.conditionID);
            }
        }
    }

    /// <summary>
    /// 更新当前挑战的关卡进度
    /// </summary>
    public void UpdateCleardProgress()
    {
        // A locked chapter has no progress key, so the dictionary indexer below is reached only
        // when the key exists.
        if (!IsUnlocked()) 
        {
            return;
        }
        TorreDor.IUser userService = TorreDor.ModelInstance.Instance.user;
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpInfo = GetConditionInfo();
        int tmpCurrentActivityId = TorreDor.ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        int tmpProgressLevelID = TorreDor.ModelInstance.Instance.user.dicLongChallengeLevelProgress[tmpInfo.conditionID];

        // Moves past starred levels up to the cap maxLevelID - 1. With progress 30, max 35 and
        // stars on 30 and 31, it stops at 32; with stars on all of them it stops at 34.
        while (tmpProgressLevelID < tmpInfo.maxLevelID - 1 && userService.GetStars(tmpProgressLevelID) > 0)
        {
            tmpProgressLevelID++;
        }
        TorreDor.ModelInstance.Instance.user.dicLongChallengeLevelProgress[tmpInfo.conditionID] = tmpProgressLevelID;
    }

    /// <summary>
    /// 是否已清理所有进度条上的关卡
    /// </summary>
    private bool IsClearedAllProgressLevels()
    {
        if (!IsUnlocked())
        {
            return false;
        }
        TorreDor.IUser userService = TorreDor.ModelInstance.Instance.user;
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpInfo = GetConditionInfo();
        // Both bounds are converted with -1 and the loop includes both ends, so min 31 and max 35
        // check levels 30 through 34.
        int minLevelID = tmpInfo.minLevelID - 1;
        int maxLevelID = tmpInfo.maxLevelID - 1;
        bool tmpResult = true;
        for (int i = minLevelID; i <= maxLevelID; ++i)
        {
            if (userService.GetStars(i) <= 0)
            {
                tmpResult = false;
                break;
            }
        }
        return tmpResult;
    }

    /// <summary>
    /// 获取当前可挑战的关卡ID
    /// </summary>
    private int GetCurrentProgressLevelID()
    {
        int tmpResult = -1;
        int tmpCurrentActivityId = TorreDor.ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpInfo = GetConditionInfo();
        if (IsUnlocked())
        {
            // The key is present because IsUnlocked returned true just above.
            tmpResult = TorreDor.ModelInstance.Instance.user.dicLongChallengeLevelProgress[tmpInfo.conditionID];
        }
        return tmpResult;
    }

    /// <summary>
    /// Filled once from PanelLevels' children in hierarchy order; a child without a
    /// LongChallengeLevelNode adds a null entry.
    /// </summary>
    private List<LongChallengeLevelNode> _levelNodes = new List<LongChallengeLevelNode>();

    private void UpdateNodesReference()
    {
        // The cache is built only while empty, so changes to the children made later are not
        // picked up.
        if (_levelNodes.Count == 0)
        {
            //cache level nodes
            foreach (var node in PanelLevels.transform)
            {
                Transform child = node as Transform;
                _levelNodes.Add(child.GetComponent<LongChallengeLevelNode>());
            }
        }
    }

    /// <summary>
    /// 刷新进度
    /// </summary>
    private void RefresProgress()
    {
        TorreDor.IUser userService = TorreDor.ModelInstance.Instance.user;
        TorreDor.ILevelList levelListService = TorreDor.ModelInstance.Instance.levelListService;
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpInfo = GetConditionInfo();

        bool isUnlocked = IsUnlocked();

        UpdateNodesReference();

        if (isUnlocked)
        {
            // preCount shifts this chapter's nodes past the previous chapter's nodes in
            // tmpInfo.levels; calling UpdateNodesReference on the previous view makes sure its
            // count is filled before it is read.
            int preCount = 0;
            if(prevChallengeView != null)
            {
                prevChallengeView.UpdateNodesReference();
                preCount = prevChallengeView._levelNodes.Count;
            }

            for (int i = 0; i < _levelNodes.Count; i++)
            {
                int index = i + preCount;
                // Stops at the first index past the end of levels, leaving this node and any later
                // nodes with their current state.
                if(index < 0 || index > tmpInfo.levels.Length - 1)
                {
                    Debug.LogError("LongChallengeLevelView RefresProgress error: out of level range, index=" + index + " count=" + tmpInfo.levels.Length);
                    return;
                }

                int tmpLevelID = tmpInfo.levels[index] - 1;
                if (!levelListService.longchallengeOpenedLevelIDs.ContainsKey(tmpLevelID))
                {
                    // Maps the level id to the view that first registered it; OnClickLevelNode
                    // only lets a level start when it is registered here.
                    levelListService.longchallengeOpenedLevelIDs.Add(tmpLevelID, this);
                }
                // A node shows as done when its level has at least one star.
                bool tmpEnable = userService.GetStars(tmpLevelID) > 0;
                _levelNodes[i].SetProgressEnable(tmpEnable);
            }
        }
        else
        {
            for (int i = 0; i < _levelNodes.Count; i++)
            {
                _levelNodes[i].SetProgressEnable(false);
            }
        }
    }
    /// <summary>
    /// When the activity has no entry, a fresh list is returned that isn't stored, so adding to it
    /// changes nothing saved.
    /// </summary>
    private List<string> GetHasBeenClearedPopupIDs(int activityType)
    {
        List<string> tmpList = null;
        TorreDor.ModelInstance.Instance.user.mapLongChallengeLevelPopopIDs.TryGetValue(activityType, out tmpList);
        if (tmpList == null)
        {
            tmpList = new List<string>();
        }
        return tmpList;
    }
    /// <summary>
    /// Adds up the positive star counts over the whole inclusive event-area level range, not only
    /// this chapter's levels.
    /// </summary>
    private int GetCollectionStarsCount()
    {
        int tmpCount = 0;
        TorreDor.IUser userService = TorreDor.ModelInstance.Instance.user;
        for (int i = LevelType.EVENT_AREAR_START_LEVEL; i <= LevelType.EVENT_AREAR_MAX_LEVEL; ++i)
        {
            var goodsAmount = userService.GetStars(i);
            if (goodsAmount > 0)
            {
                tmpCount += goodsAmount;
            }
        }
        return tmpCount;
    }
    /// <summary>
    /// Destroys only the first child of PanelTips, which is the single tip that ShowTip creates.
    /// </summary>
    public void HideTip()
    {
        if (PanelTips != null && PanelTips.transform.childCount > 0)
        {
            GameObject.Destroy(PanelTips.transform.GetChild(0).gameObject);
        }
    }
    private void ShowTip(int currentStarCount, int totalStarCount)
    {
        if (PanelTips != null && PanelTips.transform.childCount == 0)
        {
            GameObject tmpObject = GameObject.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/UI/NGUI/WorldMap/TipLongChallenge") as GameObject);
            MiniStarTip tip = tmpObject.GetComponent<MiniStarTip>();
            // The text receives the number of stars still missing; 12 of 40 passes 28.
            string content = TorreDor.ModelInstance.Instance.localizationService.GetText("longchallenge_tip_total_star_new", (totalStarCount - currentStarCount));
            // Float division turns 12 of 40 into 0.3 rather than the integer result 0.
            float progress = (float)currentStarCount / (float)totalStarCount;
            tip.SetStarProgress(currentStarCount.ToString(), content, totalStarCount, progress);
            // The tip is parented first, and then its local position and scale are reset so it
            // sits at the PanelTips origin at unit size.
            tip.transform.SetParent(PanelTips.transform);
            tmpObject.transform.localPosition = Vector3.zero;
            tmpObject.transform.localScale = Vector3.one;
        }
    }
    private void OpenPopupViewWithPopupConditions(TorreDor.LongChallengeConfig.LongChallengeInfo info)
    {
        IUIState uiState = TorreDor.ModelInstance.Instance.uIState;
        TorreDor.ManagedViewEventSignal managedViewEvent = TorreDor.ModelInstance.Instance.managedViewEvent;
        var image = info.popupPictureFileName;
        if (!string.IsNullOrEmpty(image))
        {
            uiState.popupComplete.prefixPic.Add(image);
        }
        // Dispatches whenever prefixPic holds any entry, including entries added before this call.
        if (uiState.popupComplete.prefixPic.Count > 0)
        {
            managedViewEvent.Dispatch("!ShowPopupComplete");
        }
    }

    /// <summary>
    /// Looks up the config entry by current event map id and longchallengeID, logging an error and
    /// returning null when there is no entry.
    /// </summary>
    private TorreDor.LongChallengeConfig.LongChallengeInfo GetConditionInfo()
    {
        int tmpCurrentActivityId = TorreDor.ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpResult = TorreDor.ModelInstance.Instance.longChallengeConfig.GetChallengeInfo(tmpCurrentActivityId, longchallengeID);
        if (tmpResult == null)
        {
            TorreDor.Log.Error("LongChallengeLevelView GetConditionInfo error: not found condition information by activity id=" + tmpCurrentActivityId + " challenge id=" + longchallengeID);
            return null;
        }
        return tmpResult;
    }

    /// <summary>
    /// Locked when the config entry is missing or when no progress has been stored for its
    /// conditionID.
    /// </summary>
    private bool IsUnlocked()
    {
        int tmpCurrentActivityId = TorreDor.ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
        TorreDor.LongChallengeConfig.LongChallengeInfo tmpInfo = GetConditionInfo();
        if (tmpInfo == null)
        {
            return false;
        }
        return TorreDor.ModelInstance.Instance.user.dicLongChallengeLevelProgress.ContainsKey(tmpInfo.conditionID);
    }
}
