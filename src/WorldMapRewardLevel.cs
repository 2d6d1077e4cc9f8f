/*
 * Drives a world-map reward level that can be played a limited number of times per refresh period.
 * Play counts live in user.listRewardLevelPlayed and refresh times in
 * user.mapRewardLevelLastRefreshTime, both keyed by LevelIDCountDown. refreshView clears the count
 * once a day has passed since the stored refresh time, then shows either the open or the closed
 * visual. While the closed visual is up, _updateRemainDate runs every second to show the time
 * left. onClickLevel stores the level in a static field before starting it, and checkClearLevel
 * later uses that field to count one play.
 */
using System;
using Spine.Unity;
using UnityEngine;
using Object = UnityEngine.Object;
using TorreDor;

public class WorldMapRewardLevel : MonoBehaviour
{
    public int levelId;
    public int UnlockLevelId;
    public int LevelIDCountDown;
    public GameObject CloseTarget;
    public GameObject OpenTarget;
    public GameObject IdleStarsTarget;
    public UILabel LabelRemainTime;
    public SkeletonAnimation spinAnimationTarget;
    /// <summary>
    /// Length of a refresh period in minutes: 1440, which is one day.
    /// </summary>
    private int _iMaxRefreshMinutes = 24 * 60;
    /// <summary>
    /// Static so the level picked in onClickLevel is still known when checkClearLevel runs after
    /// play. Only the most recently started reward level is tracked.
    /// </summary>
    static int _levelIDCountDown;

    /// <summary>
    /// 剩余次数，如果>1则显示tip
    /// </summary>
    public GameObject RemainTimesTip;

    private UILabel labelRemainTimes;

    private void OnEnable()
    {
        refreshView();

        // InvokeRepeating runs _updateRemainDate at once and then every second. Cancelling first
        // keeps a re-enable from stacking a second repeating call.
        CancelInvoke("_updateRemainDate");
        InvokeRepeating("_updateRemainDate", 0.0f, 1);
    }

    void Start()
    {
        GameObject target;

        // The remaining-times label is cloned from a template on the parent view, either the
        // regular WorldMapList or the event map view, depending on which map is active. Without a
        // template the tip is hidden and labelRemainTimes stays null, which refreshView checks.
        if (!ModelInstance.Instance.levelListService.isInEventMap)
        {
            WorldMapList worldmap = transform.GetComponentInParent<WorldMapList>();
            target = worldmap.rewardLevelText;
        }
        else
        {
            EventWorldMapView worldmap = transform.GetComponentInParent<EventWorldMapView>();
            target = worldmap.rewardLevelText;
        }

        if (target != null)
        {
            GameObject remaintimesLable = Object.Instantiate(target);
            remaintimesLable.transform.parent = RemainTimesTip.transform;
            remaintimesLable.transform.localPosition = new Vector3(-0.9f, 21.7f - 0.0f, 0);
            remaintimesLable.transform.localScale = Vector3.one;
            labelRemainTimes = remaintimesLable.GetComponent<UILabel>();
        }
        else
        {
            RemainTimesTip.SetActive(false);
        }


        // Refreshes again now that labelRemainTimes may exist, because OnEnable runs before Start.
        refreshView();
        CancelInvoke("_updateRemainDate");
        InvokeRepeating("_updateRemainDate", 0.0f, 1);
    }


    public void onClickLevel()
    {
        ModelInstance.Instance.audioService.Play(AudioId.NeutralButtonReal, true);
        // The play limit is checked with LevelIDCountDown, the lock with UnlockLevelId, and the
        // level actually started is levelId.
        if (canPlayLevel(LevelIDCountDown))
        {
            _runStarAnimation();

            // The level stays locked until the level before UnlockLevelId has at least one star.
            // The dialog then shows the unlock level converted to its displayed number.
            if (ModelInstance.Instance.user.GetStars(UnlockLevelId - 1) <= 0)
            {
                var confirmDialog = ModelInstance.Instance.commonConfirmContext;
                int levelID = UnlockLevelId;
                // Event levels are mapped to their view index. Levels from 10000 up become levelID
                // - 10000 + 960, so 10005 shows as 965.
                if (LevelType.IsEventLevel(levelID))
                {
                    levelID = levelID - LevelType.EVENT_AREAR_START_LEVEL;
                    levelID = LevelType.GetLevelViewIndex(levelID);
                }
                else if (levelID >= 10000)
                {
                    levelID = levelID - 10000 + 960;
                }
                confirmDialog.Reset();
                confirmDialog.descLabel = ModelInstance.Instance.localizationService.GetText("award_lock_desc", levelID);
                confirmDialog.state = ICommonViewUI.CloseState.Ok | ICommonViewUI.CloseState.Close;
                confirmDialog.callback = null;
                confirmDialog.titleLabel = "";
                confirmDialog.icon = CommonViewIcon.WaitNewLevel;
                ModelInstance.Instance.managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
                return;
            }
            else
            {
                var levelListService = ModelInstance.Instance.levelListService;
                var currentLevelIndexChanged = ModelInstance.Instance.currentLevelIndexChanged;
                var viewEvent = ModelInstance.Instance.managedViewEvent;

                // Stored before StartLevel is dispatched, so checkClearLevel counts the play
                // against this level's counter.
                _levelIDCountDown = LevelIDCountDown;
                levelListService.currentLevelIndex = levelId;

                currentLevelIndexChanged.Dispatch();
                viewEvent.Dispatch("!" + ViewEvent.StartLevel);
            }
        }
        else
        {
            // This dialog appears when the play limit for the current period is used up.
            var confirmDialog = ModelInstance.Instance.commonConfirmContext;
            confirmDialog.descLabel = ModelInstance.Instance.localizationService.GetText("award_daily_sesc");
            confirmDialog.state = ICommonViewUI.CloseState.Ok;
            confirmDialog.callback = null;
            ModelInstance.Instance.managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
        }
    }

    public static bool canPlayLevel(int levelId)
    {
        var user = ModelInstance.Instance.user;
        // A level is playable while its recorded play count is below the configured limit. A level
        // with no entry counts as zero plays.
        return user.GetRewardLevelPlayedTimes(levelId) < ModelInstance.Instance.acitivtyConfigService.rewardLevelCanPlayedTimes;
    }

    /// <summary>
    /// 剩余可游戏次数
    /// </summary>
    /// <param name="levelId"></param>
    /// <returns></returns>
    public static int RemainTimes(int levelId)
    {
        var user = ModelInstance.Instance.user;

        // The result is the limit minus the recorded plays, which is 0 once the limit is used up.
        int remainTimes = ModelInstance.Instance.acitivtyConfigService.rewardLevelCanPlayedTimes - user.GetRewardLevelPlayedTimes(levelId);
        return remainTimes;
    }

    /// <summary>
    /// Counts a play only while the level is still under the limit. Each counted play also moves
    /// the refresh time to the start of the current server day and saves the user.
    /// </summary>
    public static void checkClearLevel()
    {
        var levelId = _levelIDCountDown;

        if (canPlayLevel(levelId))
        {
            var user = ModelInstance.Instance.user;

            // A missing key means no plays yet in this period, so the count starts at 1.
            if (!user.listRewardLevelPlayed.ContainsKey(levelId))
            {

                user.listRewardLevelPlayed[levelId] = 1;

            }
            else
            {
                user.listRewardLevelPlayed[levelId] += 1;
            }
            _refreshLastTime(levelId);
            ModelInstance.Instance.saveUser.Dispatch(false);
        }

    }

    public void refreshView()
    {
        var pitaya = ModelInstance.Instance.pitayaService;
        var user = ModelInstance.Instance.user;
        this.CloseTarget.gameObject.SetActive(false);
        OpenTarget.gameObject.SetActive(false);

        // Once the period has ended, the play count is dropped and the refresh time is moved to
        // today's start, so the level opens again.
        if (_isNextDay())
        {
            user.listRewardLevelPlayed.Remove(this.LevelIDCountDown);
            _refreshLastTime(LevelIDCountDown);
        }

        // The remaining-times tip appears only when more than one play is left.
        if (RemainTimes(LevelIDCountDown) > 1)
        {
            if (RemainTimesTip != null && labelRemainTimes != null)
            {
                RemainTimesTip.gameObject.SetActive(true);
                labelRemainTimes.text = ModelInstance.Instance.localizationService.GetText("reward_level_remain_times", RemainTimes(LevelIDCountDown));
            }
        }
        else
        {
            if (RemainTimesTip != null && labelRemainTimes != null)
            {
                RemainTimesTip.gameObject.SetActive(false);
            }
        }


        // Both visuals were hidden above, so exactly one of OpenTarget and CloseTarget ends up
        // active.
        if (canPlayLevel(LevelIDCountDown))
        {
            OpenTarget.gameObject.SetActive(true);
            _runStarAnimation();
        }
        else
        {
            this.CloseTarget.gameObject.SetActive(true);
        }

        // Updates the countdown text now rather than waiting for the next repeating call.
        _updateRemainDate();
    }

    protected bool _isNextDay()
    {
        var pitaya = ModelInstance.Instance.pitayaService;
        var user = ModelInstance.Instance.user;

        // With no stored time, FromBinary(0) is the earliest date. The distance then exceeds a
        // day, so the remainder is negative and this returns true.
        var remainTime = this.getRemainTime();
        if (remainTime.Ticks <= 0)
        {
            return true;
        }

        return false;
    }

    protected static void _refreshLastTime(int levelIDCountDown)
    {
        var user = ModelInstance.Instance.user;
        // Builds midnight of the current server day. It starts from tick 0 and adds the server
        // year, month and day, each minus one, so no time of day is kept.
        DateTime now = new DateTime();
        now = now.AddTicks(-now.Ticks);

        DateTime currentRealTime = getCurrentRealTime();
        now = now.AddYears(currentRealTime.Year - 1);
        now = now.AddMonths(currentRealTime.Month - 1);
        now = now.AddDays(currentRealTime.Day - 1);

        _setLastRewardTime(now.ToBinary(), levelIDCountDown);
    }

    protected void _runStarAnimation()
    {
        // The animation plays only once the Spine state exists, on track 0 and without looping.
        if (spinAnimationTarget.state != null)
        {
            spinAnimationTarget.state.SetAnimation(0, "bonus", false);
        }
    }

    protected void _updateRemainDate()
    {
        // The countdown runs only while the closed visual is shown. A period that has just ended
        // triggers refreshView, which may switch to the open visual.
        if (this.CloseTarget.gameObject.activeSelf)
        {
            if (_isNextDay())
            {
                refreshView();
            }

            var user = ModelInstance.Instance.user;
            var pitaya = ModelInstance.Instance.pitayaService;

            // A zero value means no refresh time has been recorded, so no countdown can be
            // computed.
            if (_getLastRewardTime() <= 0)
            {
                Debug.LogError("invalid refresh time" + _getLastRewardTime() + " real level id=" + levelId);
                return;
            }
            else
            {
                TimeSpan remainDate = this.getRemainTime();

                // Only hours and minutes are shown, each padded to two digits, so 5 hours 7
                // minutes shows as 05:07.
                string timeText = remainDate.Hours.ToString().PadLeft(2, '0') + ":" + remainDate.Minutes.ToString().PadLeft(2, '0');
                LabelRemainTime.text = timeText;
            }
        }
    }

    protected static DateTime getCurrentRealTime()
    {
        var pitaya = ModelInstance.Instance.pitayaService;
        return pitaya.nowDate;
    }

    protected TimeSpan getRemainTime()
    {
        DateTime lastRefreshDate = DateTime.FromBinary(_getLastRewardTime());
        TimeSpan distance = getCurrentRealTime() - lastRefreshDate;

        // A stored time later than the server time yields a one-tick span, which _isNextDay reads
        // as not yet expired.
        if (distance.Ticks < 0)
        {
            UnityEngine.Debug.LogWarning("computer remain time warning: time is nagetive ! force to return 0");
            return new TimeSpan(1);
        }

        // The remaining time is one day minus the time since the stored refresh. For a refresh 18
        // hours ago this gives 6 hours.
        TimeSpan remainTime = new TimeSpan(0, _iMaxRefreshMinutes - 0, 0) - distance;
        if (remainTime.Days >= 1 && remainTime.Hours != 0)
        {
            UnityEngine.Debug.LogError("computer remain time error: remain day must be 0");
        }

        return remainTime;
    }

    protected long _getLastRewardTime()
    {
        // Returns 0 when this level has no stored refresh time.
        if (ModelInstance.Instance.user.mapRewardLevelLastRefreshTime.ContainsKey(this.LevelIDCountDown))
        {
            return ModelInstance.Instance.user.mapRewardLevelLastRefreshTime[this.LevelIDCountDown];
        }
        else
        {
            return 0;
        }
    }

    protected static void _setLastRewardTime(long binaryTime, int leveIDCountDown)
    {
        ModelInstance.Instance.user.mapRewardLevelLastRefreshTime[leveIDCountDown] = binaryTime;
    }

}
