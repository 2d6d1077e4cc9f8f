/*
 * Drives the bottom HUD of the map screen: button handlers raise events for other code to handle,
 * and setter methods called from outside decide which buttons, badges and countdown labels are
 * visible. Most button handlers first ask NGUIMask.CurrentInstance.LockUI for a lock and then
 * raise their event, either directly or through the DelayInvoke coroutine. Entry lock flags set by
 * UnlockEntry are read later by the badge and label setters. Three countdowns keep themselves
 * current in different ways: the rewarded-video timer and the online-time timer are driven from
 * Update, while the heart and diamond-shop timers re-schedule themselves through
 * Loom.QueueOnMainThread. On screens at least twice as tall as they are wide, Start moves the
 * button groups.
 */
using System;
using calmefen;
using UnityEngine;

namespace TorreDor
{
    /// <summary>
    /// Shared state is kept in private fields: the *Lock flags, the event-shop enable flags and the
    /// countdown timestamps. Because of this, the order in which external code calls the setters
    /// changes what is shown.
    /// </summary>
    public class BottomAppHUDView : WireableView, IBottomAppHUDView
    {
        /// <summary>
        /// Backing value for eventShopCurrency. It starts at 0, but the two shop labels only show a
        /// number once the setter has run.
        /// </summary>
        private int _eventShopCurrency = 0;

        public int eventShopCurrency
        {
            get => _eventShopCurrency;
            // Both currency labels are updated on every assignment, even when the value has not
            // changed, so the inside-event and outside-event shop buttons always show the same
            // number.
            set {
                outEventShopLabel.text = value.ToString();
                inEventShopLabel.text = value.ToString();
                _eventShopCurrency = value;
            }
        }

        public GameObject UnitedActivityBubble;
        public GameObject UnitedActivityBubble2;
        public GameObject newAvatarTip;
        public GameObject missionButton;
        public GameObject gachaMask;
        public GameObject puzzleMask;
        public GameObject eventMask;
        public GameObject diamondPackagesShopMask;
        public GameObject eventGachaMask;
        public MailView mailView;
        public MissionView missionView;

        public UILabel starNumLabel;
        public UILabel starTotalLabel;
        public UISprite themeBg;
        public UILabel themeNameLabel;
        public GameObject themeJumpObj;

        public UITexture currentAvatar;
        public UISprite avatarBg;

        public GameObject gachaTip;
        public UILabel gacha_event_label;
        public UILabel paycheck_event_label;

        public UnityEngine.Collider vedioAdCollider;
        public UILabel vedioAdCD;
        public UILabel vedioBtnLabel;
        public GameObject vedioOpen;

        public UnityEngine.Collider keepOnlineBtn;
        public UILabel keepOnlineLabel;
        public UISprite keepOnlineProgress;
        public UISprite keepOnlineRewardIcon;
        public UISprite keepOnlineBtnIcon;
        public GameObject keepOnlineRewardTip;
        /// <summary>
        /// Set from outside. OnShowAdPanel reads it once: when true, it clears the flag and hides
        /// the online-reward tip the first time the ad panel opens.
        /// </summary>
        public bool keepOnlineNewDay { get; set; }

        /// <summary>
        /// Gates the 60-second video countdown refresh in Update. It is turned on only by the
        /// "waiting" branch of SetVedioAdActive or UpdateVedioCD, and turned off only when the ad
        /// runs out of times.
        /// </summary>
        private bool startUpdate = false;

        /// <summary>
        /// Upward shifts applied by ForIPhoneX on tall screens: the bottom group moves up by 50 and
        /// the left and right groups by 40, in local units.
        /// </summary>
        private float bottom_Y_Offset = 50, left_Y_Offset = 40, right_Y_Offset = 40;

        /// <summary>
        /// The online-time reward's target and elapsed seconds. SetKeepOnlineState sets them,
        /// UpdateKeepOnlineCD advances the elapsed value, and elapsed is clamped so it never passes
        /// the total.
        /// </summary>
        public int keepOnlineTotalSecond = 0;
        public int keepOnlineCurrentSecond = 0;
        /// <summary>
        /// When true, Update advances the online-time countdown once per focused second.
        /// SetKeepOnlineState assigns it directly from its active argument.
        /// </summary>
        private bool activeKeepOnline = false;

        public UIGrid mAdGrid;
        public GameObject adEnterBtn;
        public GameObject adPanel;

        public UILabel num_label;
        public GameObject num_tip;
        public GameObject ten_plus;

        public UILabel numLabelActivityMission;
        public GameObject numTipActivityMission;
        public GameObject tenPlusActivityMission;

        public event Action onJumpTheme;
        public event Action onShowInbox;
        public event Action onShowBoostShop;
        public event Action onGacha;
        public event Action onEventGacha;
        public event Action onMission;
        public event Action onAvatar;
        public event Action onPuzzle;
        public event Action onFriend;
        public event Action onEventIn;
        public event Action onEventOut;
        public GameObject gachaActivity;
        public event Action onSetting;
        public UILabel diamondPackagesShopSale_label;
        public UILabel eventGachaSale_label;
        public GameObject puzzleShareAward;
        public UILabel puzzle_num_label;
        public event Action onEventShop;
        public event Action onClickDiamondPackagesShopCallBack;
        public GameObject eventNew;
        public GameObject eventInBt;
        public GameObject eventOutBt;
        public event Action onOfficialRank;
        public GameObject officialRankBtn;
        public GameObject vedioAdBt;
        public GameObject activityRewardBt;
        public GameObject inEventShopButton;
        public GameObject outEventShopButton;
        public GameObject EventNewTip;
        public UITexture inEventShopTexture;
        public UITexture outEventShopTexture;
        public UILabel outEventShopLabel;
        public UILabel inEventShopLabel;

        //HUD layer
        public GameObject bottomButton;
        public GameObject topButton;
        public GameObject leftButton;
        public GameObject rightButton;
        public GameObject leftPanel;
        public UIButton buttonDiamondPackagesShop;
        public UIButton buttonSendAvatarHeart;

        /// <summary>
        /// Always added to the top group's y in ForIPhoneX. Because it is 0, the top group is
        /// re-assigned but does not move.
        /// </summary>
        private float top_Y_Offset = 0;

        public event Action onActivityReward;

        /// <summary>
        /// Set by UnlockEntry when an entry's unlock level is above the player's level. While set,
        /// these flags hide the matching badges in SetPuzzleNew, SetEventNew, SetEventNewOpen,
        /// ShowGachaTip and the two sale-label setters.
        /// </summary>
        private bool puzzleLock = false;
        private bool gachaLock = false;
        private bool eventGachaLock = false;
        private bool eventLock = false;
        private bool diamondPackagesShopLock = false;

        public event Action onVedioAdFinish;
        public event Action onShowVedioAd;
        public event Action onShowOfferWall;
        public event Action onOfferWallFinish;
        public event Action onGetKeepOnlineReward;

        /// <summary>
        /// Copied from acitivtyConfigService.eventMap each time SetEventBt runs past its early
        /// return. It decides whether either event entry button can show at all.
        /// </summary>
        private bool eventMapEnable = false;
        /// <summary>
        /// Stored by SetEventShopActivity and applied only later, when SetEventShop runs. An
        /// activity change therefore reaches the buttons on the next SetEventBt or SetEventShop
        /// call.
        /// </summary>
        private bool inEventShopEnable = false;
        private bool outEventShopEnable = false;

        private AdService adService;

        public void Start()
        {
            // Start order: reset the event flag, hide the ad panel, pass the mail and mission
            // views to Mediate, activate the HUD, hook up the ad service, lay out the ad grid,
            // then apply the tall-screen layout.
            eventMapEnable = false;
            ShowAdPanel(false);
            Mediate(mailView);
            Mediate(missionView);
            NGUITools.SetActive(gameObject, true);
            adService = FindObjectOfType<AdService>();
            if (adService != null)
            {
                // `+=` here adds whatever handlers onVedioAdFinish and onOfferWallFinish hold at
                // this moment. A handler subscribed to these events after Start is not reached
                // through adService, and if either event is empty here, nothing is added.
                adService.onFinishVedio += onVedioAdFinish;
                adService.onFinishOfferWall += onOfferWallFinish;
            }
            // Runs after ShowAdPanel(false), so the grid is laid out while the panel is inactive.
            mAdGrid.Reposition();
            ForIPhoneX();
        }

        private void ForIPhoneX()
        {
            // Compares height to width as floats. For example, 1125x2436 gives about 2.17, so the
            // layout is shifted; 1080x1920 gives about 1.78, so nothing moves. This runs only from
            // Start, so the shift is applied once per instance.
            if (((float)Screen.height / (float)Screen.width) >= 2)
            {
                Vector3 _bottom = bottomButton.transform.localPosition;
                Vector3 _top = topButton.transform.localPosition;
                Vector3 _left = leftButton.transform.localPosition;
                Vector3 _right = rightButton.transform.localPosition;
                bottomButton.transform.localPosition = new Vector3(_bottom.x, _bottom.y + bottom_Y_Offset, _bottom.z);
                topButton.transform.localPosition = new Vector3(_top.x, _top.y + top_Y_Offset, _top.z);
                leftButton.transform.localPosition = new Vector3(_left.x, _left.y + left_Y_Offset, _left.z);
                // The left and right groups are also shrunk to 90%. The z scale becomes 0 because
                // the two-argument Vector3 constructor is used.
                leftButton.transform.localScale = new Vector3(0.9f, 0.9f);
                leftPanel.transform.localPosition = new Vector3(leftPanel.transform.localPosition.x, leftPanel.transform.localPosition.y, leftPanel.transform.localPosition.z);
                rightButton.transform.localPosition = new Vector3(_right.x, _right.y + right_Y_Offset, _right.z);
                rightButton.transform.localScale = new Vector3(0.9f, 0.9f);
            }
        }

        private void OnEnable()
        {

        }

        private void OnDisable()
        {
            // Unloads the avatar texture that SetAvatar loaded into currentAvatar.
            // StopAllCoroutines then drops any DelayInvoke calls still pending on this component,
            // so a tap made just before the HUD is disabled may never raise its event.
            Resources.UnloadAsset(currentAvatar.mainTexture);
            StopAllCoroutines();
        }

        public void OnInbox()
        {
        }

        public void SetActivity(IActivityConfig activity)
        {
            // The gacha tag text is chosen only when the current pool has a new item. Rate-up or
            // credit-up gives "Event", then a discount gives "Sale", otherwise "New". This method
            // hides the label when there is no new item, and otherwise shows it unless gachaLock
            // is set.
            if (ModelInstance.Instance.user.gachaData.HasNewItemInCurrentGachaPool())
            {
                gacha_event_label.gameObject.SetActive(!gachaLock);
                if (activity.rateUpAvatar > 0 || activity.creditUp)
                {
                    gacha_event_label.text = "Event";
                }
                else if (activity.discountGacha)
                {
                    gacha_event_label.text = "Sale";
                }
                else
                {
                    gacha_event_label.text = "New";
                }
            }
            else
            {
                gacha_event_label.gameObject.SetActive(false);
            }

            // The paycheck tag shows if any one of the single-charge, total-charge or total-cost
            // activities is on.
            if (activity.chargeSingle || activity.chargeTotal || activity.costTotal)
            {
                paycheck_event_label.gameObject.SetActive(true);
            }
            else
            {
                paycheck_event_label.gameObject.SetActive(false);
            }
        }
        public void SetEventShopActivity(IActivityConfig activity)
        {
            // The in-event shop is enabled only when the configured shop belongs to the event map
            // the player is currently on. The out-of-event shop depends on its flag alone.
            inEventShopEnable = (activity.inEventMapShop && (activity.currentEventMapId == activity.eventShopEventID));
            outEventShopEnable = activity.outEventMapShop;
        }

        public void SetOfficialRankActivity(IActivityConfig activity,bool isInActivity)
        {
            // The rank button shows only when ranking is open and its activity id matches the
            // current event map. It also needs the player to be inside the event, or the event map
            // flag to be off. For example, a matching id with eventMap true while the player is
            // outside hides it.
            if (activity.openOfficialRank)
            {
                if (activity.officialRankActivityId == activity.currentEventMapId)
                {
                    if (isInActivity)
                    {
                        officialRankBtn.SetActive(true);
                    }
                    else
                    {
                        if (activity.eventMap)
                        {
                            officialRankBtn.SetActive(false);
                        }
                        else
                        {
                            officialRankBtn.SetActive(true);
                        }
                    }
                }
                else
                {
                    officialRankBtn.SetActive(false);
                }
            }
            else
            {
                officialRankBtn.SetActive(false);
            }
        }

        public void SetPuzzleNew(bool hasNew, bool hasMainNew, bool hasSharePuzzleAward, int newCount, int mainNewCount)
        {
            // Inside an event map the badge counts newCount; on the main map it counts
            // mainNewCount and needs hasMainNew. The share-award marker shows only when there is
            // nothing new, and neither shows while puzzleLock is set.
            if (hasNew)
            {
                if (ModelInstance.Instance.levelListService.isInEventMap == true)
                {
                    puzzle_num_label.text = newCount.ToString();
                    puzzle_num_label.gameObject.SetActive(hasNew && !puzzleLock);
                }
                else
                {
                    puzzle_num_label.text = mainNewCount.ToString();
                    puzzle_num_label.gameObject.SetActive(hasMainNew && !puzzleLock);
                }
                puzzleShareAward.SetActive(false);
            }
            else
            {
                puzzle_num_label.gameObject.SetActive(false);
                puzzleShareAward.SetActive(hasSharePuzzleAward && !puzzleLock);
            }
        }

        public void SetEventNew(bool hasNew)
        {
            eventNew.SetActive(hasNew && !eventLock);
        }

        public void SetEventNewOpen(bool hasNew)
        {
            EventNewTip.SetActive(hasNew && !eventLock);
        }

        /// <summary>
        /// Every handler of this shape does nothing when no handler is subscribed or LockUI returns
        /// false. Otherwise it raises the event through the DelayInvoke coroutine, here with a 0.2
        /// delay argument.
        /// </summary>
        public void OnBoostShop()
        {
            if (onShowBoostShop != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    StartCoroutine(DelayInvoke(onShowBoostShop, 0.2f));
                }
            }
        }

        public void ShowGachaTip(bool show)
        {
            if (gachaTip != null)
            {
                // The tip needs all three: the caller asks for it, gacha is unlocked, and the
                // current pool has a new item. The null check allows the HUD to be set up without
                // a gachaTip.
                gachaTip.SetActive(show && !gachaLock && ModelInstance.Instance.user.gachaData.HasNewItemInCurrentGachaPool());
            }
        }

        public void OnGacha()
        {
            if (onGacha != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    // Gacha passes 0f as the delay, unlike the 0.2f used by most other entries.
                    StartCoroutine(DelayInvoke(onGacha, 0f));
                }
            }
        }

        public void OnEventGacha()
        {
            if (onEventGacha != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    StartCoroutine(DelayInvoke(onEventGacha, 0.2f));
                }
            }
        }

        public void OnAvatar()
        {
            if (onAvatar != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    // The new-avatar tip is cleared as soon as the lock succeeds, before the
                    // delayed event fires.
                    SetAvatarTip(false);
                    StartCoroutine(DelayInvoke(onAvatar, 0.2f));
                }
            }
        }

        public void OnMission()
        {
            if (onMission != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    StartCoroutine(DelayInvoke(onMission, 0.2f));
                }
            }
        }

        public void OnPuzzle()
        {
            if (onPuzzle != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    StartCoroutine(DelayInvoke(onPuzzle, 0f));
                }
            }
        }

        public void OnFriend()
        {
            if (onFriend != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    StartCoroutine(DelayInvoke(onFriend, 0.2f));
                }
            }
        }

        public void OnEventShop()
        {
            if (onEventShop != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(0.6f))
                {
                    // The event-shop and official-rank handlers raise their events at once after a
                    // shorter 0.6 lock, with no DelayInvoke.
                    onEventShop();
                }
            }
        }

        public void OnOfficialRank()
        {
            if (onOfficialRank != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(0.6f))
                {
                    onOfficialRank();
                }
            }
        }

        private void Update()
        {
            // The online-time countdown runs before the startUpdate check, so it keeps ticking
            // while the video countdown is stopped. It advances only while the game reports focus.
            // Subtracting 1 instead of resetting keeps the remainder: frames adding up to 1.02
            // trigger one tick and leave 0.02.
            if(activeKeepOnline && GlobalSinglton.Instance.gameFocused)
            {
                onlineTick += Time.deltaTime;
                if(onlineTick >= 1)
                {
                    onlineTick -= 1;
                    UpdateKeepOnlineCD();
                }
            }
            if (!startUpdate)
                return;
            // The video label shows hours and minutes only, so it is refreshed once per 60 seconds
            // of frame time. Resetting tick to 0 throws away the overshoot.
            tick += Time.deltaTime;
            if (tick >= 60)
            {
                tick = 0;
                UpdateVedioCD();
            }
        }

        public void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate, bool timesOut)
        {
            // Saves the server-side date together with the local realtime clock, so UpdateVedioCD
            // can estimate the current date later without asking the server again.
            _lastRefreshGameTime = Time.realtimeSinceStartup;
            _lastRefreshDate = nowDate;
            _nextOpenDate = openDate;
            // timesOut means no more ads today. The button shows the end text, is not clickable
            // and stops counting down. vedioOpen is still shown, and OnShowVedioAd checks
            // vedioOpen, not the collider.
            if (timesOut)
            {
                vedioBtnLabel.text = ModelInstance.Instance.localizationService.GetText("cm_end");
                vedioAdCollider.enabled = false;
                startUpdate = false;
                vedioOpen.SetActive(true);
                vedioAdCD.gameObject.SetActive(false);
            }
            else
            {
                vedioBtnLabel.text = ModelInstance.Instance.localizationService.GetText("ad_adver_bt");
                if (nowDate >= openDate)
                {
                    //开启时间倒计时为0，开启视频
                    vedioOpen.SetActive(true);
                    vedioAdCD.gameObject.SetActive(false);
                    vedioAdCollider.enabled = true;
                }
                else
                {
                    //开启时间倒计时，等待视频开启
                    vedioOpen.SetActive(false);
                    vedioAdCD.gameObject.SetActive(true);
                    // One minute is added so the shown minutes round up. For example, 1h 5m 30s
                    // left becomes 1:06:30 and shows "1:06"; 20 seconds left shows "0:01". Only
                    // the Hours and Minutes parts are written, and the minutes are padded to two
                    // digits.
                    TimeSpan timeSpan = openDate - nowDate;
                    TimeSpan addMinutes = new TimeSpan(0, 1, 0);
                    timeSpan = timeSpan.Add(addMinutes);
                    string min = timeSpan.Minutes < 10 ? "0" + timeSpan.Minutes : timeSpan.Minutes.ToString();
                    vedioAdCD.text = timeSpan.Hours + ":" + min;
                    startUpdate = true;
                    vedioAdCollider.enabled = false;
                }
            }
        }

        private void UpdateVedioCD()
        {
            if (gameObject != null)
            {
                if (gameObject.activeInHierarchy)
                {
                    // Estimates the current date as the last refreshed date plus the real time
                    // elapsed since then. For example, if 12:00:00 was recorded at realtime 100
                    // and realtime is now 160, the estimate is 12:01:00.
                    DateTime nowDate = _lastRefreshDate.AddSeconds(Time.realtimeSinceStartup - _lastRefreshGameTime);
                    // Same display rules as SetVedioAdActive. Once the open date is reached,
                    // startUpdate stays on, so later 60-second refreshes keep repeating this
                    // branch.
                    if (nowDate >= _nextOpenDate)
                    {
                        //开启时间倒计时为0，开启视频
                        vedioOpen.SetActive(true);
                        vedioAdCD.gameObject.SetActive(false);
                        vedioAdCollider.enabled = true;
                    }
                    else
                    {
                        //开启时间倒计时，等待视频开启
                        vedioOpen.SetActive(false);
                        vedioAdCD.gameObject.SetActive(true);
                        TimeSpan timeSpan = _nextOpenDate - nowDate;
                        TimeSpan addMinutes = new TimeSpan(0, 1, 0);
                        timeSpan = timeSpan.Add(addMinutes);
                        string min = timeSpan.Minutes < 10 ? "0" + timeSpan.Minutes : timeSpan.Minutes.ToString();
                        vedioAdCD.text = timeSpan.Hours + ":" + min;
                        startUpdate = true;
                        vedioAdCollider.enabled = false;
                    }
                }
            }

        }

        public void SetKeepOnlineState(bool activity, bool active, bool btnEnable, int totalSecond, int currentSecond, string icon, string btnIcon)
        {
            // activeKeepOnline always follows active, whatever activity is, so Update ticks only
            // while the reward is actively counting.
            activeKeepOnline = active;
            if (!activity)
            {//交差点活动关闭
                keepOnlineRewardIcon.spriteName = icon;
                keepOnlineBtnIcon.spriteName = btnIcon;
                keepOnlineLabel.text = ModelInstance.Instance.localizationService.GetText("keep_online_notopen");
                keepOnlineRewardTip.SetActive(false);
            }
            else
            {
                if (!active)
                {//交差点活动结束
                    keepOnlineRewardIcon.spriteName = icon;
                    keepOnlineBtnIcon.spriteName = btnIcon;
                    keepOnlineLabel.text = ModelInstance.Instance.localizationService.GetText("keep_online_done");
                    keepOnlineRewardTip.SetActive(false);
                }
                else
                {//交差活动进行中
                    keepOnlineRewardIcon.spriteName = icon;
                    keepOnlineBtnIcon.spriteName = btnIcon;
                    keepOnlineTotalSecond = totalSecond;
                    keepOnlineCurrentSecond = currentSecond;
                    // Remaining time is total minus current, formatted by GetTime. For example,
                    // 600 total and 450 done shows "02:30" with a fill of 0.75. Once the remaining
                    // time is 0 or less, the claim text replaces the countdown and the reward tip
                    // shows.
                    keepOnlineLabel.text = string.Format(ModelInstance.Instance.localizationService.GetText("keep_online_countdown"), GetTime(totalSecond - currentSecond));
                    if ((totalSecond - currentSecond) <= 0)
                        keepOnlineLabel.text = ModelInstance.Instance.localizationService.GetText("keep_online_get");
                    keepOnlineProgress.fillAmount = (currentSecond * 1f) / totalSecond;
                    keepOnlineRewardTip.SetActive(totalSecond <= currentSecond);
                }
            }
        }

        DateTime _lastRefreshDate;
        DateTime _nextOpenDate;
        float _lastRefreshGameTime;
        private float tick = 0;
        private float onlineTick = 0;
        public void ShowKeepOnlineTip(bool value)
        {
            keepOnlineRewardTip.SetActive(value);
        }
        private void UpdateKeepOnlineCD()
        {
            if (!activeKeepOnline)
                return;
            // Adds exactly one second per call and clamps at the total. The countdown text is
            // written before the finished check, so on the final tick the claim text overwrites it
            // and the reward tip shows.
            keepOnlineCurrentSecond++;
            if (keepOnlineCurrentSecond >= keepOnlineTotalSecond)
                keepOnlineCurrentSecond = keepOnlineTotalSecond;
            keepOnlineLabel.text = string.Format(ModelInstance.Instance.localizationService.GetText("keep_online_countdown"), GetTime(keepOnlineTotalSecond - keepOnlineCurrentSecond));
            keepOnlineProgress.fillAmount = ((float)keepOnlineCurrentSecond) / keepOnlineTotalSecond;
            if (keepOnlineCurrentSecond >= keepOnlineTotalSecond)
            {
                keepOnlineLabel.text = ModelInstance.Instance.localizationService.GetText("keep_online_get");
                keepOnlineRewardTip.SetActive(true);
            }
        }

        public void OnShowAdPanel()
        {
            if (keepOnlineNewDay)
            {
                keepOnlineNewDay = false;
                keepOnlineRewardTip.SetActive(false);
            }
            ShowAdPanel(true);
            // Places the panel at the entry button's world position every time it opens.
            adPanel.transform.position = adEnterBtn.transform.position;
        }

        public void OnCloseAdPanel()
        {
            ShowAdPanel(false);
        }

        private void ShowAdPanel(bool value)
        {
            adPanel.SetActive(value);
        }

        public void OnShowVedioAd()
        {
            // Plays only when the ready marker is active in the hierarchy, which the countdown
            // code sets once the open date has passed.
            if (vedioOpen.activeInHierarchy)
            {
                if (NGUIMask.CurrentInstance.LockUI(0.6f))
                {
                    onShowVedioAd();
                }
            }
        }
        public void OnShowOfferWall()
        {
            if (NGUIMask.CurrentInstance.LockUI(0.6f))
            {
                onShowOfferWall();
            }
        }
        public void OnGetKeepOnlineReward()
        {
            if (NGUIMask.CurrentInstance.LockUI(0.6f))
            {
                onGetKeepOnlineReward();
            }
        }

        public void ConfirmShowVedioAd()
        {

        }

        public void SetVideoAdBt(bool isInEvent, INewActivityConfigList newActivityConfigList)
        {
            // Inside an event, the video button is replaced by the activity-reward button. That
            // button shows only if the list contains the current event map id; with a null list or
            // outside an event, it stays hidden.
            vedioAdBt.SetActive(!isInEvent);
            if (isInEvent && newActivityConfigList != null)
            {
                activityRewardBt.SetActive(newActivityConfigList.IsHasActivityId(ModelInstance.Instance.acitivtyConfigService.currentEventMapId));
            }
            else
            {
                activityRewardBt.SetActive(false);
            }
        }

        private string GetTime(int seconds)
        {
            string time = "";
            // Negative input is clamped to 0, giving "00:00". The result has three shapes. For
            // example, 90061 seconds gives "1:01:01" as days:hh:mm, 3725 gives "01:02" as hh:mm,
            // and 125 gives "02:05" as mm:ss. The day count is not padded.
            if (seconds < 0)
                seconds = 0;
            int days = seconds / (3600 * 24);
            int hours = seconds % (3600 * 24) / 3600;
            int minutes = seconds % 3600 / 60;
            int secs = seconds % 60;
            if (days > 0)
            {
                time = days + ":" + ((hours < 10) ? ("0" + hours) : hours.ToString()) + ":" + ((minutes < 10) ? ("0" + minutes) : minutes.ToString());
            }
            else
            {
                if (hours > 0)
                {
                    time = ((hours < 10) ? ("0" + hours) : hours.ToString()) + ":" + ((minutes < 10) ? ("0" + minutes) : minutes.ToString());
                }
                else
                {
                    time = ((minutes < 10) ? ("0" + minutes) : minutes.ToString()) + ":" + ((secs < 10) ? ("0" + secs) : secs.ToString());
                }
            }
            return time;
        }

        public void OnShowActivityReward()
        {
            if (onActivityReward != null)
            {
                if (NGUIMask.CurrentInstance.LockUI(1f))
                {
                    StartCoroutine(DelayInvoke(onActivityReward, 0.2f));
                }
            }
        }

        public void SetEventBt(bool isInEvent)
        {
            //传参true主线会调用两次
            if (isInEvent && eventMask.activeSelf)
            {
                return;
            }

            eventMapEnable = ModelInstance.Instance.acitivtyConfigService.eventMap;

            // Passes the config service itself as the activity, so the rank button follows the
            // service's current event map id.
            SetOfficialRankActivity(ModelInstance.Instance.acitivtyConfigService,isInEvent);

            // Inside an event only the "out" button can show, outside only the "in" button, and
            // neither shows when the event map flag is off. The same isInEvent then sets the shop
            // buttons and the theme jump.
            eventInBt.SetActive(eventMapEnable & !isInEvent);
            eventOutBt.SetActive(eventMapEnable & isInEvent);

            SetEventShop(isInEvent);
            SetThemeJump(isInEvent);
        }

        public void SetEventShopIcon(int icon)
        {
            // Both shop buttons share one texture, loaded by appending the icon number to the
            // path. For example, icon 3 loads "Materials/event_huobi/hud_event_shop_3".
            Texture2D texture = ResourcesEx.LoadResourcesOrLocal<Texture2D>("Materials/event_huobi/hud_event_shop_" + icon);
            inEventShopTexture.mainTexture = texture;
            outEventShopTexture.mainTexture = texture;
        }

        public void SetEventShop(bool isInEvent)
        {
            // Applies the enable flags stored by SetEventShopActivity, so that method must run
            // first for a change to appear.
            outEventShopButton.SetActive((!isInEvent) && (outEventShopEnable));
            inEventShopButton.SetActive((isInEvent) && (inEventShopEnable));
        }

        public void SetSendAvatarHeart(bool isOpened)
        {
            buttonSendAvatarHeart.gameObject.SetActive(isOpened);
            if (isOpened)
            {
                // The end time is compared with the service's current date. If it has already
                // passed, the activity flag on the service is cleared and the button is hidden.
                if (ModelInstance.Instance.acitivtyConfigService.sendHeartEndTime.CompareTo(ModelInstance.Instance.pitayaService.nowDate) > 0)
                {
                    TimeSpan timespan = ModelInstance.Instance.acitivtyConfigService.sendHeartEndTime - ModelInstance.Instance.pitayaService.nowDate;

                    Debug.Log("EndTime : " + ModelInstance.Instance.acitivtyConfigService.sendHeartEndTime);
                    Debug.Log("nowDate : " + ModelInstance.Instance.pitayaService.nowDate);
                    Debug.Log("days : " + timespan.Days);
                    Debug.Log("totaldays : " + timespan.TotalDays);
                    Debug.Log("..........");
                    // Only one unit is shown: days, then hours, then minutes rounded up. No
                    // follow-up is queued in the day branch, so the day count changes only when
                    // this method is called again.
                    if (timespan.Days > 0)
                    {
                        eventGachaSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("sendHeart_countdown_day", timespan.Days);
                    }
                    else if (timespan.Hours > 0)
                    {
                        eventGachaSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("sendHeart_countdown_hour", timespan.Hours);
                        // Schedules the first re-check just after the hour boundary. For example,
                        // with 2h 15m left, the delay argument is (15+2)*60 = 1020 seconds. The
                        // update method then sees about 1h 58m and re-queues every 3600 from
                        // there.
                        Loom.QueueOnMainThread(() => UpdateSendAvatarHeartCD(), (timespan.Minutes + 2) * 60);
                    }
                    else
                    {
                        eventGachaSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("sendHeart_countdown_min", timespan.Minutes + 1);
                        // Under an hour, the minute shown is Minutes+1: 42m 10s shows 43. The
                        // re-check is queued after Seconds+2, which is 12 here, so later updates
                        // land just after each minute boundary.
                        Loom.QueueOnMainThread(() => UpdateSendAvatarHeartCD(), timespan.Seconds + 2);
                    }
                    // The label shows only when the event-gacha entry is unlocked, while the heart
                    // button follows isOpened alone.
                    eventGachaSale_label.gameObject.SetActive(!eventGachaLock);
                }
                else
                {
                    ModelInstance.Instance.acitivtyConfigService.sendHeartActivity = false;
                    buttonSendAvatarHeart.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateSendAvatarHeartCD()
        {
            if (ModelInstance.Instance.acitivtyConfigService.sendHeartEndTime.CompareTo(ModelInstance.Instance.pitayaService.nowDate) > 0)
            {
                TimeSpan timespan = ModelInstance.Instance.acitivtyConfigService.sendHeartEndTime - ModelInstance.Instance.pitayaService.nowDate;

                Debug.Log("EndTime : " + ModelInstance.Instance.acitivtyConfigService.sendHeartEndTime);
                Debug.Log("nowDate : " + ModelInstance.Instance.pitayaService.nowDate);
                Debug.Log("days : " + timespan.Days);
                Debug.Log("totaldays : " + timespan.TotalDays);
                Debug.Log("..........");
                // Self-rescheduling step. The hour label is re-checked every 3600, the minute
                // label every 60, and the final minute every 1. It stops re-queuing once the end
                // time passes and the button is hidden.
                if (timespan.Days > 0)
                {
                    eventGachaSale_label.text =
                        ModelInstance.Instance.localizationService.GetText("sendHeart_countdown_day", timespan.Days);
                }
                else if (timespan.Hours > 0)
                {
                    eventGachaSale_label.text =
                        ModelInstance.Instance.localizationService.GetText("sendHeart_countdown_hour", timespan.Hours);
                    Loom.QueueOnMainThread(() => UpdateSendAvatarHeartCD(), 3600);
                }
                else
                {
                    eventGachaSale_label.text =
                        ModelInstance.Instance.localizationService.GetText("sendHeart_countdown_min", timespan.Minutes + 1);
                    if (timespan.Minutes == 0)
                    {
                        Loom.QueueOnMainThread(() => UpdateSendAvatarHeartCD(), 1);
                    }
                    else
                    {
                        Loom.QueueOnMainThread(() => UpdateSendAvatarHeartCD(), 60);
                    }
                }
            }
            else
            {
                ModelInstance.Instance.acitivtyConfigService.sendHeartActivity = false;
                buttonSendAvatarHeart.gameObject.SetActive(false);
            }
        }

        public void SetDiamondPackagesShop(bool isOpened, bool shouldShowSale)
        {
            // Same scheme as SetSendAvatarHeart, but for the diamond package shop's end time,
            // labels and lock.
            buttonDiamondPackagesShop.gameObject.SetActive(isOpened);
            if (isOpened)
            {
                if (ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime.CompareTo(ModelInstance.Instance.pitayaService.nowDate) > 0)
                {
                    TimeSpan timespan = ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime - ModelInstance.Instance.pitayaService.nowDate;

                    Debug.Log("EndTime : " + ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime);
                    Debug.Log("nowDate : " + ModelInstance.Instance.pitayaService.nowDate);
                    Debug.Log("days : " + timespan.Days);
                    Debug.Log("totaldays : " + timespan.TotalDays);
                    Debug.Log("..........");
                    if (timespan.Days > 0)
                    {
                        diamondPackagesShopSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("shop_countdown_day", timespan.Days);
                    }
                    else if (timespan.Hours > 0)
                    {
                        diamondPackagesShopSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("shop_countdown_hour", timespan.Hours);
                        // Example: 1h 40m left queues a re-check with (40+2)*60 = 2520, which
                        // lands at about 58 minutes left, in the minute branch of
                        // UpdateDiamondPackageShopCD.
                        Loom.QueueOnMainThread(() => UpdateDiamondPackageShopCD(), (timespan.Minutes + 2) * 60);
                    }
                    else
                    {
                        diamondPackagesShopSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("shop_countdown_min", timespan.Minutes + 1);
                        Loom.QueueOnMainThread(() => UpdateDiamondPackageShopCD(), timespan.Seconds + 2);
                    }
                    diamondPackagesShopSale_label.gameObject.SetActive(!diamondPackagesShopLock);
                }
                else
                {
                    ModelInstance.Instance.acitivtyConfigService.isDiamondPackagesShopOpened = false;
                    buttonDiamondPackagesShop.gameObject.SetActive(false);
                }
            }
        }


        private void UpdateDiamondPackageShopCD()
        {
            if (ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime.CompareTo(ModelInstance.Instance.pitayaService.nowDate) > 0)
            {
                TimeSpan timespan = ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime - ModelInstance.Instance.pitayaService.nowDate;

                Debug.Log("EndTime : " + ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime);
                Debug.Log("nowDate : " + ModelInstance.Instance.pitayaService.nowDate);
                Debug.Log("days : " + timespan.Days);
                Debug.Log("totaldays : " + timespan.TotalDays);
                Debug.Log("..........");
                if (timespan.Days > 0)
                {
                    diamondPackagesShopSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("shop_countdown_day", timespan.Days);
                }
                else if (timespan.Hours > 0)
                {
                    diamondPackagesShopSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("shop_countdown_hour", timespan.Hours);
                    Loom.QueueOnMainThread(() => UpdateDiamondPackageShopCD(), 3600);
                }
                else
                {
                    diamondPackagesShopSale_label.text =
                            ModelInstance.Instance.localizationService.GetText("shop_countdown_min", timespan.Minutes + 1);
                    // With 0 whole minutes left, the label reads 1 and the check repeats every 1
                    // until the end time passes.
                    if (timespan.Minutes == 0)
                    {
                        Loom.QueueOnMainThread(() => UpdateDiamondPackageShopCD(), 1);
                    }
                    else
                    {
                        Loom.QueueOnMainThread(() => UpdateDiamondPackageShopCD(), 60);
                    }
                }
            }
            else
            {
                ModelInstance.Instance.acitivtyConfigService.isDiamondPackagesShopOpened = false;
                buttonDiamondPackagesShop.gameObject.SetActive(false);
            }
        }

        private void UpdateDiamondPackageShopCDSec()
        {
            if (ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime.CompareTo(ModelInstance.Instance.pitayaService.nowDate) > 0)
            {
                TimeSpan timespan = ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime - ModelInstance.Instance.pitayaService.nowDate;

                Debug.Log("EndTime : " + ModelInstance.Instance.acitivtyConfigService.diamondPackagesShopEndTime);
                Debug.Log("nowDate : " + ModelInstance.Instance.pitayaService.nowDate);
                Debug.Log("totalMinutes : " + timespan.TotalMinutes);
                Debug.Log("..........");
                // Shows the remaining time as mm:ss with both parts zero-padded, for example 4m 7s
                // as "04:07". It re-queues with 1 until the end time passes. The Hours part is not
                // shown.
                diamondPackagesShopSale_label.text = timespan.Minutes.ToString("00") + ":" + timespan.Seconds.ToString("00");
                Loom.QueueOnMainThread(() => UpdateDiamondPackageShopCDSec(), 1);
            }
            else
            {
                ModelInstance.Instance.acitivtyConfigService.isDiamondPackagesShopOpened = false;
                buttonDiamondPackagesShop.gameObject.SetActive(false);
            }
        }

        private void SetThemeJump(bool isInEvent)
        {
            themeJumpObj.SetActive(!isInEvent);
        }

        public void OnEventIn()
        {
            if (onEventIn != null)
            {
                // A locked event entry uses a longer 1 lock instead of 0.5.
                if (NGUIMask.CurrentInstance.LockUI(eventLock ? 1f : 0.5f))
                {
                    StartCoroutine(DelayInvoke(onEventIn, 0.2f));
                }
            }
        }

        public void OnEventOut()
        {
            if (onEventOut != null)
            {
                // The lock covers 2.8, longer than the 2 delay passed to the queued reset. After
                // that delay, the HUD is set back to its outside-event layout: event buttons, shop
                // buttons, theme jump and the video button.
                if (NGUIMask.CurrentInstance.LockUI(2.8f))
                {
                    StartCoroutine(DelayInvoke(onEventOut, 0.2f));
                    Loom.QueueOnMainThread(() =>
                    {
                        SetEventBt(false);
                        SetVideoAdBt(false, null);
                    }, 2f
                   );
                }
            }
        }

        public void UnlockEntry(IUnlockConfigList config, int curr_level)
        {
            // An entry is locked when its unlock level is above the player's level. For example,
            // unlock level 15 at level 12 is locked and shows its mask; at level 15 it is open.
            // Missions are the exception: their button is hidden instead of masked.
            puzzleLock = (config.GetUnlockLevel(UnlockEntryType.PuzzleEntry) > curr_level);
            gachaLock = (config.GetUnlockLevel(UnlockEntryType.GachaEntry) > curr_level);
            eventLock = (config.GetUnlockLevel(UnlockEntryType.EventEntry) > curr_level);
            diamondPackagesShopLock = (config.GetUnlockLevel(UnlockEntryType.DiamondPackagesShopEntry) > curr_level);
            eventGachaLock = (config.GetUnlockLevel(UnlockEntryType.EventGacha) > curr_level);
            puzzleMask.SetActive(puzzleLock);
            gachaMask.SetActive(gachaLock);
            eventGachaMask.SetActive(eventGachaLock);
            // The gacha tag's visibility also follows gachaLock here.
            gacha_event_label.gameObject.SetActive(!gachaLock);
            eventMask.SetActive(eventLock);
            missionButton.SetActive(config.GetUnlockLevel(UnlockEntryType.MissionEntry) <= curr_level);
            diamondPackagesShopMask.SetActive(diamondPackagesShopLock);
        }

        public void OnSetting()
        {
            if (NGUIMask.CurrentInstance.LockUI(1f))
            {
                StartCoroutine(DelayInvoke(onSetting, 0.2f));
            }
        }

        public void OnJumpTheme()
        {
            // Uses LockUI without NGUIMask.CurrentInstance, with a 0.4 window, and raises
            // onJumpTheme at once.
            if (!LockUI(0.4f))
                return;
            onJumpTheme();
        }

        public void SetStarNum(int starNum, IThemeLevel theme, int startLevel)
        {
            starNumLabel.text = starNum.ToString();
            // The total comes from the theme and the background sprite is named from its id. For
            // example, themeID 3 selects "map_star_bg_t3".
            starTotalLabel.text = "/" + theme.star;
            themeBg.spriteName = "map_star_bg_t" + theme.themeID;
            UpdateThemeName(startLevel);
        }

        public void UpdateThemeName(int eventStartLevel)
        {
            // Looks up the theme by level rather than by id, then shows its localized name.
            IThemeLevel theme = ModelInstance.Instance.themeLevelList.getThemeByLevel(eventStartLevel);
            themeNameLabel.text = ModelInstance.Instance.localizationService.GetText(theme.themeName_key);
        }

        public void SetAvatarTip(bool visible)
        {
            newAvatarTip.SetActive(visible);
        }

        public void RefreshActivityMissionNum(int num)
        {
            // Zero or negative hides the badge. Counts of 10 or more show "9" together with the
            // ten_plus marker. For example, 14 shows "9" plus the marker, and 7 shows "7".
            if (num <= 0)
            {
                numTipActivityMission.SetActive(false);
                tenPlusActivityMission.SetActive(false);
                return;
            }

            numTipActivityMission.SetActive(true);
            numLabelActivityMission.text = num.ToString();
            if (num >= 10)
            {
                numLabelActivityMission.text = "9";
                tenPlusActivityMission.SetActive(true);
            }
            else
            {
                tenPlusActivityMission.SetActive(false);
            }
        }

        public void RefreshMissionNum(int num)
        {
            if (num <= 0)
            {
                num_tip.SetActive(false);
                ten_plus.SetActive(false);
                return;
            }

            // Same rule as RefreshActivityMissionNum, applied to the main mission badge.
            num_tip.SetActive(true);
            num_label.text = num.ToString();
            if (num >= 10)
            {
                num_label.text = "9";
                ten_plus.SetActive(true);
            }
            else
            {
                ten_plus.SetActive(false);
            }
        }

        public void RefreshUniteBubble(bool value)
        {
            UnitedActivityBubble.SetActive(value);
            UnitedActivityBubble2.SetActive(value);
        }

        public void OnClickDiamondPackagesShop()
        {
            if (NGUIMask.CurrentInstance.LockUI(0.8f))
                onClickDiamondPackagesShopCallBack();
        }

        public void SetAvatar(string icon)
        {
            // The texture loaded here is the one OnDisable unloads.
            NGUITools.LoadNGUITexture("AvatarShadow/" + icon, currentAvatar);
        }

        public void ChangeAvatarBg(int themeID)
        {
            // The sprite name is built from the theme id; for example, themeID 2 selects
            // "avatar_theme_2".
            avatarBg.spriteName = "avatar_theme_" + themeID;
        }
    }
}
