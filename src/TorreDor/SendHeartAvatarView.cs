/*
 * Runs a heart-cost draw screen on NGUI panels. The start panel shows the cost and a gacha button
 * that is greyed out when avatarHeart is below cost. A draw loops the Spine "TAP" clip until the
 * player taps, then plays "anime_omoide" until skipTime, deducts cost and raises onGachaDone. The
 * listener then calls RefreshGachaEnd or RefreshGachaEnd_Mini to fill the result panel. An
 * optional score-up panel animates three score rows from oldScoreLevel to newScoreLevel. Panels
 * change through Animator "Show"/"Hide" triggers, with currentNode and lastNode recording the
 * target, and a video-ad button counts down to its next opening time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using calmefen.Base;
using Spine.Unity;
using calmefen;

namespace TorreDor
{
    /// <summary>
    /// Most outward signals go through the events below and are invoked without null checks, so the
    /// owner must subscribe before the matching action can run.
    /// </summary>
    public class SendHeartAvatarView : WireableView, ISendHeartAvatarView
    {
        /// <summary>
        /// Raised by DelayGachaDone only after avatarHeart has been reduced by cost.
        /// </summary>
        public event Action onGachaDone;
        /// <summary>
        /// Raised by CurrencyGacha when avatarHeart is below cost, in place of starting a draw.
        /// </summary>
        public event Action onNotEnoughHeart;
        /// <summary>
        /// Raised through DelayInvoke 0.2 seconds after OnCancel, once the ad-finish forwarding has
        /// been removed.
        /// </summary>
        public event Action onCancel;
        /// <summary>
        /// Raised on every RefreshGachBtn call and each time BackToBase actually switches panels.
        /// </summary>
        public event Action checkHasNewItem;
        /// <summary>
        /// Raised with "combo" by UpdateAvatarAni during PlayAnimation.
        /// </summary>
        public event Action<string> onRefreshAvatar;
        /// <summary>
        /// Raised only by PlayAnimation(true), after playScoreLevelUpDleay.
        /// </summary>
        public event Action onRefreshScoreUp;
        /// <summary>
        /// Start adds this event's invocation list, as it stands at that moment, to
        /// adService.onFinishVedio. Handlers added after Start are not forwarded, and OnCancel
        /// removes the same list.
        /// </summary>
        public event Action onVedioAdFinish;
        public event Action onShowVedioAd;
        public event Action<GameObject, AnnouncementItem> onSetAnnouncementPanel;

        /// <summary>
        /// SwitchTo moves between these three panels; TriggerAnimation and IsCurrentPanel act on
        /// them only when they carry an Animator with "Show"/"Hide" triggers and a "Base.Show"
        /// state.
        /// </summary>
        public GameObject startGachaPanel;
        public GameObject endGachaPanel;
        public GameObject avatarItemPanel;
        /// <summary>
        /// RefreshGachBtn sets its colour state from avatarHeart against cost, while SetSellUp sets
        /// isEnabled.
        /// </summary>
        public UIButton GachaBtn;
        public UILabel costLabel;
        public UILabel totalHeartLabel;
        public GameObject newItemTip;
        public UITexture itemTexture;
        public UILabel itemNameLabel;
        public UILabel descLabel;
        public UILabel themeLabel;
        public UILabel timeLabel;
        public GameObject sellUpNode;

        /// <summary>
        /// Its track 0 loops "TAP" through Replay during STATE_ANI and then plays "anime_omoide"
        /// after TapSwfMC.
        /// </summary>
        public SkeletonAnimation gachaMC;
        public Transform gachaMCRoot;
        public SkeletonAnimation gachaRateUp;
        public GameObject announcement;
        public AnnouncementItem announcementItem;
        public GameObject announcementGrid;
        public UIScrollView announcementScrollView;
        /// <summary>
        /// Integer parameter "state" goes 1 on STATE_ANI, 2 on tap, 3 when the reveal point is
        /// reached or skipped, and 4 once the clip ends. OnEsc acts only while layer 0 is in
        /// "Gacha.init".
        /// </summary>
        public Animator gachaAnimator;
        public GameObject repeat_unlock_panel;
        public Animator repeatitemAnimation;
        public Animation unlockAvatarAnimation;
        public UI2DSprite unlock_avatar_head;
        public UILabel unlock_avatar_theme_label;

        public GameObject endLight;
        /// <summary>
        /// Cleared on every SetState and in OnDisable; filled again 0.7 seconds after a result is
        /// shown.
        /// </summary>
        public UI2DSprite gachaResultItem;
        public GameObject rateUpNode;
        public GameObject happinessDetailBtn;
        public GameObject backBtn;
        public GameObject skillDetailBtn;
        public GameObject oriCoinCost;

        /// <summary>
        /// Track the panel most recently targeted by SwitchTo or BackToBase. Remove nulls both and
        /// Refresh sets both back to the start panel.
        /// </summary>
        private GameObject currentNode = null;
        private GameObject lastNode = null;
        /// <summary>
        /// Prefix joined with the avatar id to load the unlock head sprite.
        /// </summary>
        private const string GACHA_UNLOCK_AVATAR = "gacha_unlock/unlock_";
        /// <summary>
        /// Prefix joined with sendHeartActivityId to load the panel background in Refresh.
        /// </summary>
        private const string Event_Gacha_bg = "event_gacha_bg/gacha_bg_";

        private bool isCreditUp = false;
        private bool isRateUp = false;

        /// <summary>
        /// ForIPhoneX moves these two nodes on tall screens.
        /// </summary>
        public GameObject UpNode;
        public GameObject DownNode;

        //当前奖池名称
        public UILabel themeNameLabel;

        //换装容器
        public GameObject avatarContainer;

        //获得物品得分预览
        public GachaItemScoreUp normalScoreUp;
        /// <summary>
        /// Index 1 of the score level lists drives this row, as index 0 drives normalScoreUp and
        /// index 2 drives chargeSpeedUp.
        /// </summary>
        public GachaItemScoreUp skillScoreUp;
        public GachaItemScoreUp chargeSpeedUp;

        /// <summary>
        /// PlayStarFlying sets its "state" to 1 and Reset sets it back to 0.
        /// </summary>
        public Animator flyStartAniamtor;
        public Animator stampAnimator;

        public UILabel totalScoreLabel;

        public GameObject scoreUpSprite;

        /// <summary>
        /// AddAvatarTo loads this texture from "AvatarBG/" plus a number derived from the avatar
        /// id.
        /// </summary>
        public UITexture bgTexture;

        public UITexture panelBgTexture;

        /// <summary>
        /// An item result shows scoreNode, and a mini result shows skillNode with the skill icon,
        /// name and description.
        /// </summary>
        public GameObject scoreNode;
        public GameObject skillNode;

        public UILabel avatarSkillDesc;
        public UILabel avatarSkillName;
        public UISprite avatarSkillIcon;

        /// <summary>
        /// DelayPlayEndLight uses it to turn an item's anim id into the animation whose body layer
        /// names the result sprite.
        /// </summary>
        [HideInInspector] 
        public IAvatarAnimationList avatarAnimationList { get; set; }

        /// <summary>
        /// Compared with cost by RefreshGachBtn, CurrencyGacha and DelayGachaDone; only
        /// DelayGachaDone lowers it, and only locally.
        /// </summary>
        [HideInInspector]
        public int avatarHeart { get; set; }

        [HideInInspector]
        public int cost{ get; set; }

        [HideInInspector]
        public IAudioService audioService { get; set; }

        /// <summary>
        /// Write-only; it pushes the given text straight into totalHeartLabel.
        /// </summary>
        public string heartText
        {
            set
            {
                this.totalHeartLabel.text = value;
            }
        }

        /// <summary>
        /// Entries 0, 1 and 2 feed normalScoreUp, skillScoreUp and chargeSpeedUp. The setter swaps
        /// the list object, while DelayRefreshScoreUp overwrites its contents in place with
        /// newScoreLevel.
        /// </summary>
        private List<int> _oldScoreLevel = new List<int>();
        public List<int> oldScoreLevel
        {
            get
            {
                return _oldScoreLevel;
            }
            set
            {
                _oldScoreLevel = value;
            }
        }

        /// <summary>
        /// RefreshAvatarScorePanel reads its first three entries for the total, so it must hold at
        /// least three values by then.
        /// </summary>
        private List<int> _newScoreLevel = new List<int>();
        public List<int> newScoreLevel
        {
            get
            {
                return _newScoreLevel;
            }
            set
            {
                _newScoreLevel = value;
            }
        }

        /// <summary>
        /// Overwritten by RefreshAvatarScorePanel; PlayAnimation plays the star flight only when it
        /// is true.
        /// </summary>
        public bool isNewItem
        {
            get;
            set;
        }
        /// <summary>
        /// Set by RefreshAvatarScorePanel; none of the timeline steps shown here read it.
        /// </summary>
        public bool isNewAvatar
        {
            get;
            set;
        }

        public string activityThemeName
        {
            set
            {
                this.themeLabel.text = value;
            }
        }

        public string activityTimeString
        {
            set
            {
                this.timeLabel.text = value;
            }
        }

        public string themeName
        {
            set
            {
                this.themeNameLabel.text = value;
            }
        }

        /// <summary>
        /// Returns the star and stamp animators to their idle state and empties the avatar
        /// container, ready for the next draw.
        /// </summary>
        public void Reset()
        {
            flyStartAniamtor.SetInteger(STATE, 0);//流星状态归零
            stampAnimator.SetInteger(STATE, 0);//印章状态归零
            NGUITools.DestroyChildren(avatarContainer.transform);
        }

        /// <summary>
        /// The waits add up rather than overlap. With playStarFlyDelay 0.5 and
        /// playUpdateAvatarDelay 0.3, the avatar refreshes at 0.8 seconds for a new item and at 0.3
        /// seconds otherwise. The star and stamp coroutines are started, not awaited.
        /// </summary>
        private IEnumerator PlayAnimation(bool isItem)
        {
            if (isNewItem)
            {
                yield return new WaitForSeconds(playStarFlyDelay);
                StartCoroutine(PlayStarFlying());
            }
            yield return new WaitForSeconds(playUpdateAvatarDelay);
            UpdateAvatarAni();
            if (isFullSet)
            {
                yield return new WaitForSeconds(playStampDelay);
                StartCoroutine(PlayStampAni());
            }
            if (isItem)
            {
                yield return new WaitForSeconds(playScoreLevelUpDleay);
                // This event fires only on the item path; the mini path passes false and skips it.
                onRefreshScoreUp();
            }
        }

        /// <summary>
        /// Finishes in its first step, so it takes effect as soon as StartCoroutine is called.
        /// </summary>
        private IEnumerator PlayStarFlying()
        {
            audioService.Play(AudioId.GachaStar);
            flyStartAniamtor.SetInteger(STATE, 1);//流星播放动画
            yield break;
        }

        private void UpdateAvatarAni()
        {
            onRefreshAvatar("combo");
        }

        private IEnumerator PlayStampAni()
        {
            stampAnimator.SetInteger(STATE, 1);
            yield break;
        }

        //添加avatar
        private void AddAvatarTo(int avatarID, List<int> items, IAvatarAnimation animation, Transform parent, Vector3 scale, int miniID)
        {
            GameObject avatarObj = GetAvatarByID(avatarID);
            if (avatarObj == null)
            {
                Log.Error("Gacha result UI avatar prefab null " + avatarID);
            }
            else if (animation == null)
            {
                Log.Error("Gacha result UI avatar animation null " + avatarID);
            }
            else
            {
                var frame = avatarObj.GetComponent<FrameAnimation>();
                var layers = animation.GetFrameAnimation(items, miniID);
                frame.SetAnimationLayer(layers, 70, true);
                // SetParent keeps world position, so localPosition and localScale are overwritten
                // right after to place the avatar purely relative to parent.
                avatarObj.transform.SetParent(parent);
                avatarObj.transform.localPosition = Vector3.zero;
                avatarObj.transform.localScale = scale;
                avatarObj.gameObject.SetActive(true);
                // The object is renamed to the bare id so it can be found in the container by id.
                avatarObj.name = avatarID.ToString();
            }

            int bgID = Mathf.Max(1, avatarID % CharacterConstants.CHARACTER_NUM_LIMIT);
            NGUITools.LoadNGUITexture("AvatarBG/" + bgID.ToString(), bgTexture);
        }

        /// <summary>
        /// Loads "Prefabs/Avatar/&lt;id&gt;" and instantiates a new copy on every call; the caller
        /// owns the copy and must parent or destroy it.
        /// </summary>
        private GameObject GetAvatarByID(int id)
        {
            GameObject avatarObject = GameObject.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/Avatar/" + id.ToString()) as GameObject);
            return avatarObject;
        }

        /// <summary>
        /// Clearing the container first keeps at most one avatar in it, drawn at double size in x
        /// and y.
        /// </summary>
        public void RefreshAvatar(ICharacterInfo avatar, List<int> items, int miniID, IAvatarAnimation animation)
        {
            NGUITools.DestroyChildren(avatarContainer.transform);
            AddAvatarTo(avatar.id, items, animation, avatarContainer.transform, new Vector3(2, 2, 1), miniID);
        }

        //换装面板=>当前装备得分
        public void ResetScoreUpView(List<int> oldLevel)
        {
            normalScoreUp.Reset(oldLevel[0]);
            skillScoreUp.Reset(oldLevel[1]);
            chargeSpeedUp.Reset(oldLevel[2]);
        }

        /// <summary>
        /// Starts the row animations only when at least one entry rises. Old [3,5,2] and new
        /// [3,6,2] give a largest rise of 1 and start them; equal or lower levels do nothing.
        /// newLevel must have at least as many entries as oldlevel.
        /// </summary>
        public void RefreshScoreUp(List<int> oldlevel, List<int> newLevel)
        {
            int maxValue = 0;
            int index = -1;
            for (int i = 0; i < oldlevel.Count; i++)
            {
                int upValue = newLevel[i] - oldlevel[i];
                if (upValue > maxValue)
                {
                    maxValue = upValue;
                    index++;
                }
            }
            if (maxValue > 0)
            {
                StartCoroutine(DelayRefreshScoreUp(oldlevel, newLevel));
            }
        }

        //播放分数变化
        IEnumerator DelayRefreshScoreUp(List<int> oldlevel, List<int> newLevel)
        {
            List<int> oldLevelClone = new List<int>();
            oldLevelClone.AddRange(oldlevel);
            List<int> newLevelClone = new List<int>();
            newLevelClone.AddRange(newLevel);
            oldScoreLevel.Clear();
            oldScoreLevel.AddRange(newScoreLevel);
            normalScoreUp.StartCoroutine(DelayRefreshEvery(normalScoreUp, oldLevelClone[0], newLevelClone[0]));
            skillScoreUp.StartCoroutine(DelayRefreshEvery(skillScoreUp, oldLevelClone[1], newLevelClone[1]));
            chargeSpeedUp.StartCoroutine(DelayRefreshEvery(chargeSpeedUp, oldLevelClone[2], newLevelClone[2]));
            yield break;
        }

        /// <summary>
        /// LevelUpOver runs only after AnimatorScoreUp completes. Stopping coroutines on
        /// scoreUpItem therefore cancels both steps.
        /// </summary>
        IEnumerator DelayRefreshEvery(GachaItemScoreUp scoreUpItem, int start, int end)
        {
            yield return scoreUpItem.StartCoroutine(scoreUpItem.AnimatorScoreUp(start, end));
            scoreUpItem.LevelUpOver();
        }

        /// <summary>
        /// Resets the rows to oldScoreLevel before showing the panel. One second later it runs the
        /// item timeline, which ends by raising onRefreshScoreUp.
        /// </summary>
        IEnumerator DelayRefreshAvatarItemScoeUI(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            ResetScoreUpView(oldScoreLevel);
            SwitchTo(avatarItemPanel);
            yield return new WaitForSeconds(1);
            StartCoroutine(PlayAnimation(true));
        }

        /// <summary>
        /// Leaves the rows untouched and runs the timeline with isItem false, so no score refresh
        /// is requested.
        /// </summary>
        IEnumerator DelayRefreshAvatarItemScoeUI_Mini(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            SwitchTo(avatarItemPanel);
            yield return new WaitForSeconds(1);
            StartCoroutine(PlayAnimation(false));
        }

        /// <summary>
        /// Stores the flags that PlayAnimation reads, so it must run before OnOpenScoreUp or
        /// OnOpenScoreUp_Mini. For levels [4,2,3] the total label reads "9".
        /// </summary>
        public void RefreshAvatarScorePanel(bool isNewItem, bool isNewAvatar, bool isDelayShowExchange, bool isFullset)
        {
            this.isNewItem = isNewItem;
            this.isNewAvatar = isNewAvatar;
            this.isFullSet = isFullset;
            this.isDelayShowExchange = isDelayShowExchange;
            totalScoreLabel.text = (newScoreLevel[0] + newScoreLevel[1] + newScoreLevel[2]) + "";
            if (isNewItem)
            {
                scoreUpSprite.SetActive(true);
            }
            else
            {
                scoreUpSprite.SetActive(false);
            }
        }

        /// <summary>
        /// The 1.5-second UI lock covers the panel transition that SetState(STATE_START) begins.
        /// </summary>
        public void BackToStart()
        {
            NGUIMask.CurrentInstance.LockUI(1.5f);
            this.Reset();
            this.SetState(STATE_START, null);
        }

        /// <summary>
        /// The lock lasts one second, which covers the hide/show transition before input returns.
        /// </summary>
        public void OnOpenScoreUp()
        {
            NGUIMask.CurrentInstance.LockUI(1f);
            StartCoroutine(DelayRefreshAvatarItemScoeUI(0));
        }

        public void OnOpenScoreUp_Mini()
        {
            NGUIMask.CurrentInstance.LockUI(1f);
            StartCoroutine(DelayRefreshAvatarItemScoeUI_Mini(0));
        }

        /// <summary>
        /// Does nothing unless the score panel is active. Otherwise it halts the three row
        /// animations mid-count, so LevelUpOver is not called, and then returns to the start panel.
        /// </summary>
        public void OnCloseScoreUp()
        {
            if (!avatarItemPanel.activeSelf)
            {
                return;
            }
            NGUIMask.CurrentInstance.LockUI(1f);
            normalScoreUp.StopAllCoroutines();
            chargeSpeedUp.StopAllCoroutines();
            skillScoreUp.StopAllCoroutines();
            this.BackToStart();
        }
        /// <summary>
        /// The four states handled by SetState; any other value falls through the switch and does
        /// nothing.
        /// </summary>
        public const int STATE_START = 0;
        public const int STATE_END = 1;
        public const int STATE_ANI = 2;
        public const int STATE_SCOREUP = 3;
        public int skipFrame = 0;


        /// <summary>
        /// TriggerAnimation clears both of these triggers before setting one, so a queued opposite
        /// trigger cannot fire afterwards.
        /// </summary>
        private const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
        private const string ANIMATION_STATE_TRIGGER_SHOW = "Show";



        /// <summary>
        /// These four delays, in seconds, are waited one after another by PlayAnimation.
        /// </summary>
        public float playStarFlyDelay;
        public float playUpdateAvatarDelay;
        public float playStampDelay;
        public float playScoreLevelUpDleay;
        public float closeScoreUpdelay;
        public float levelUpInterval;
        /// <summary>
        /// UI lock length for a new item that unlocks no new avatar.
        /// </summary>
        public float gotNewItemLockTime;
        public float repeatAnimationDelay;
        public float repeatAnimationPlayTime;
        public float repeatAnimationLockTime;
        /// <summary>
        /// Lock length, start delay and visible time of the unlock animation used by
        /// PlayUnlockAvatarAnimation.
        /// </summary>
        public float unlockAvatarAniLockTime;
        public float unlockAvatarAniDelay;
        public float unlockAvatarAniPlayTime;

        private AdService adService;
        /// <summary>
        /// Turned on while the ad countdown is showing and off when the ad has run out; Update does
        /// nothing while it is off.
        /// </summary>
        private bool startUpdate = false;
        /// <summary>
        /// Seconds of scaled frame time since the last countdown refresh.
        /// </summary>
        float tick = 0;
        /// <summary>
        /// Anchor pair, with _lastRefreshGameTime: the current date is estimated as this date plus
        /// the real time elapsed since the anchor was taken.
        /// </summary>
        private DateTime _lastRefreshDate;
        private DateTime _nextOpenDate;
        private float _lastRefreshGameTime;
        public Collider vedioAdCollider;
        public UILabel vedioAdCD;
        public UILabel vedioBtnLabel;
        public GameObject vedioOpen;

        /// <summary>
        /// Name of the integer parameter shared by gachaAnimator, flyStartAniamtor and
        /// stampAnimator.
        /// </summary>
        private const string STATE = "state";
        /// <summary>
        /// Set by RefreshAvatarScorePanel; PlayAnimation plays the stamp only when it is true.
        /// </summary>
        private bool isFullSet = false;
        private bool isDelayShowExchange = false;

        /// <summary>
        /// Forwards ad completion only when an ad service is present, then adjusts the layout for
        /// the screen shape.
        /// </summary>
        void Start()
        {
            if (adService != null)
            {
                adService.onFinishVedio += this.onVedioAdFinish;
            }
            ForIPhoneX();
        }

        /// <summary>
        /// Uses integer division: 2436 / 1125 gives 2 and moves the nodes, while 1920 / 1080 gives
        /// 1 and leaves them in place.
        /// </summary>
        void ForIPhoneX()
        {
            if (Screen.height / Screen.width >= 2)
            {
                UpNode.transform.localPosition = new Vector3(0, 1048, 0);
                DownNode.transform.localPosition = new Vector3(0, -700, 0);
            }
        }

        /// <summary>
        /// Ignored when the lock cannot be taken or when the gacha animator is away from its init
        /// state. From the result or score panel it returns to the start panel; from the start
        /// panel it cancels the screen.
        /// </summary>
        public void OnEsc()
        {
            if (!LockUI(0.5f))
            {
                return;
            }
            if (!gachaAnimator.GetCurrentAnimatorStateInfo(0).IsName("Gacha.init"))
            {
                return;
            }
            if (IsCurrentPanel(avatarItemPanel) || IsCurrentPanel(endGachaPanel))
            {
                SwitchTo(startGachaPanel);
            }
            else if (IsCurrentPanel(startGachaPanel))
            {
                OnCancel();
            }
        }


        /// <summary>
        /// True only when the panel is active and its Animator sits in "Base.Show". A panel without
        /// an Animator, or one still mid-transition, is never reported as current.
        /// </summary>
        private bool IsCurrentPanel(GameObject panel)
        {
            if (!panel.activeInHierarchy)
            {
                return false;
            }
            Animator panelAnimator = panel.GetComponent<Animator>();
            if (panelAnimator != null)
            {
                if (panelAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base.Show"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Forgets the panel bookkeeping; Refresh must run before SwitchTo or BackToBase rely on
        /// currentNode again.
        /// </summary>
        public override void Remove()
        {
            this.currentNode = null;
            this.lastNode = null;
        }

        /// <summary>
        /// Drops the result sprite reference before UnloadUnusedAssets, so that sprite can be
        /// freed.
        /// </summary>
        public void OnDisable()
        {
            gachaResultItem.sprite2D = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Always shows the button, formats the cost through localization and greys it out when
        /// hearts fall short. It then asks listeners to check for new items.
        /// </summary>
        void RefreshGachBtn()
        {
            this.GachaBtn.gameObject.SetActive(true);
            this.costLabel.text = ModelInstance.Instance.localizationService.GetText("event_gacha_cost", this.cost);
            if (avatarHeart >= cost)
            {
                this.GachaBtn.SetState(UIButtonColor.State.Normal, true);
            }
            else
            {
                this.GachaBtn.SetState(UIButtonColor.State.Disabled, true);
            }
            checkHasNewItem();

        }


        /// <summary>
        /// Hides the result glow, which BackToBase does not touch, before returning to the start
        /// panel.
        /// </summary>
        public void ResetGacha()
        {
            this.endLight.SetActive(false);
            this.BackToBase();
        }



        /// <summary>
        /// Locks the UI for 0.6 seconds. Hearts are not deducted here; DelayGachaDone checks and
        /// subtracts again later.
        /// </summary>
        public void CurrencyGacha()
        {
            NGUIMask.CurrentInstance.LockUI(0.6f);
            if (avatarHeart >= cost)
            {
                StartCoroutine(DelayCurrencyGacha(0));
            }
            else
            {
                this.onNotEnoughHeart();
            }
        }

        /// <summary>
        /// Passes an empty action, so the STATE_ANI branch runs its doneAction call harmlessly.
        /// </summary>
        private IEnumerator DelayCurrencyGacha(float delay = 0)
        {
            yield return new WaitForSeconds(delay);
            this.SetState(STATE_ANI, delegate
            {
            });
        }

        /// <summary>
        /// Reached from SkipSwfMC and OnFrameTrigger once the clip passes skipTime.
        /// </summary>
        public void StartGacha(float delayTime = 0)
        {
            StartCoroutine(DelayGachaDone(delayTime));
        }

        /// <summary>
        /// Loads "Gacha/" plus the animation name of the body item's layer. Freeing unused assets
        /// first releases the previous sprite that the cleared field let go.
        /// </summary>
        private void AddGachaResultSprite(IAvatarAnimation ani)
        {
            gachaResultItem.sprite2D = null;
            Resources.UnloadUnusedAssets();
            IAnimationLayer layer = ani.GetAnimationLayerByItemID(AvatarAnimation.BODY_ITEM_ID);
            Sprite _body = calmefen.ResourcesEx.LoadResourcesOrLocal("Gacha/" + layer.animationName
                , typeof(Sprite)) as Sprite;
            this.gachaResultItem.sprite2D = _body;
        }

        /// <summary>
        /// Loads "Gacha_mini/" plus the mini id.
        /// </summary>
        private void AddGachaResultSprite_Mini(IMiniChar mini)
        {
            gachaResultItem.sprite2D = null;
            Sprite _body = calmefen.ResourcesEx.LoadResourcesOrLocal("Gacha_mini/" + mini.id
                , typeof(Sprite)) as Sprite;
            this.gachaResultItem.sprite2D = _body;
        }

        /// <summary>
        /// isExist picks the layout. A repeat item shows the back button, with no new-item tip, no
        /// unlock animation, no lock and no doneCbk call. A new item shows the details button and
        /// tip, plays the unlock animation or takes the new-item lock, and then calls doneCbk.
        /// </summary>
        public void RefreshGachaEnd(bool isExist, IAvatarItem item, string itemName, bool isNewAvatar, int avatarID, string itemDesc, string newAvatarThemeName, Action doneCbk = null)
        {
            audioService.Play(AudioId.GachaResult);
            endLight.SetActive(false);
            gachaResultItem.sprite2D = null;
            this.SetState(STATE_END, null);
            this.itemNameLabel.text = itemName;
            NGUITools.LoadNGUITexture("AvatarScreenItems/" + item.icon_name, this.itemTexture);
            if (isNewAvatar)
            {
                Sprite avatarSprite = calmefen.ResourcesEx.LoadResourcesOrLocal(GACHA_UNLOCK_AVATAR + avatarID, typeof(Sprite)) as Sprite;
                unlock_avatar_head.sprite2D = avatarSprite;
                unlock_avatar_theme_label.text = newAvatarThemeName;
            }
            this.descLabel.text = itemDesc;
            if (isExist)
            {
                skillDetailBtn.gameObject.SetActive(false);
                happinessDetailBtn.SetActive(false);
                backBtn.SetActive(true);
                newItemTip.gameObject.SetActive(false);
            }
            else
            {
                skillDetailBtn.gameObject.SetActive(false);
                happinessDetailBtn.SetActive(true);
                backBtn.SetActive(false);
                newItemTip.gameObject.SetActive(true);
                if (isNewAvatar)
                {
                    StartCoroutine(PlayUnlockAvatarAnimation());
                }
                else
                {
                    NGUIMask.CurrentInstance.LockUI(this.gotNewItemLockTime);
                }
                if (doneCbk != null)
                {
                    doneCbk();
                }
            }
            scoreNode.SetActive(true);
            skillNode.SetActive(false);
            StartCoroutine(DelayPlayEndLight(item));
        }

        /// <summary>
        /// Unlike RefreshGachaEnd there is no repeat case: the new-item layout, unlock or lock and
        /// the doneCbk call always happen, and the skill block is shown in place of the score
        /// block.
        /// </summary>
        public void RefreshGachaEnd_Mini(bool isExist, IMiniChar item, ISkill avatarSkill, string itemName, bool isNewAvatar, int avatarID, string itemDesc, string newAvatarThemeName, Action doneCbk = null)
        {
            audioService.Play(AudioId.GachaResult);
            endLight.SetActive(false);
            gachaResultItem.sprite2D = null;
            this.SetState(STATE_END, null);
            this.itemNameLabel.text = itemName;
            avatarSkillIcon.spriteName = avatarSkill.icon;
            avatarSkillDesc.text = avatarSkill.detail;
            avatarSkillName.text = ModelInstance.Instance.localizationService.GetText(avatarSkill.name);
            NGUITools.LoadNGUITexture("AvatarScreenItems/" + item.icon, this.itemTexture);
            if (isNewAvatar)
            {
                Sprite avatarSprite = calmefen.ResourcesEx.LoadResourcesOrLocal(GACHA_UNLOCK_AVATAR + avatarID, typeof(Sprite)) as Sprite;
                unlock_avatar_head.sprite2D = avatarSprite;
                unlock_avatar_theme_label.text = newAvatarThemeName;
            }
            this.descLabel.text = itemDesc;

            skillDetailBtn.gameObject.SetActive(true);
            happinessDetailBtn.SetActive(false);
            backBtn.SetActive(false);
            newItemTip.gameObject.SetActive(true);
            if (isNewAvatar)
            {
                StartCoroutine(PlayUnlockAvatarAnimation());
            }
            else
            {
                NGUIMask.CurrentInstance.LockUI(this.gotNewItemLockTime);
            }
            if (doneCbk != null)
            {
                doneCbk();
            }
            scoreNode.SetActive(false);
            skillNode.SetActive(true);
            StartCoroutine(DelayPlayEndLight_Mini(item));
        }

        /// <summary>
        /// After 0.7 seconds the result sprite is added only for an item with a nonzero anim. The
        /// glow turns on either way.
        /// </summary>
        IEnumerator DelayPlayEndLight(IAvatarItem item)
        {
            yield return new WaitForSeconds(0.7f);
            if (item != null && item.anim != 0)
            {
                IAvatarAnimation ani = avatarAnimationList.GetAnimationByID(item.anim);
                AddGachaResultSprite(ani);
            }
            endLight.SetActive(true);
        }

        IEnumerator DelayPlayEndLight_Mini(IMiniChar mini)
        {
            yield return new WaitForSeconds(0.7f);
            if (mini != null)
            {
                AddGachaResultSprite_Mini(mini);
            }
            endLight.SetActive(true);
        }

        /// <summary>
        /// With unlockAvatarAniDelay 1 and unlockAvatarAniPlayTime 2, the panel appears at 1
        /// second, the animation runs from 1.3 to 3.3 seconds, and then both hide. The lock is
        /// taken at the start.
        /// </summary>
        private IEnumerator PlayUnlockAvatarAnimation()
        {
            NGUIMask.CurrentInstance.LockUI(unlockAvatarAniLockTime);
            yield return new WaitForSeconds(unlockAvatarAniDelay);
            repeat_unlock_panel.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            unlockAvatarAnimation.gameObject.SetActive(true);
            yield return new WaitForSeconds(unlockAvatarAniPlayTime);
            unlockAvatarAnimation.gameObject.SetActive(false);
            repeat_unlock_panel.SetActive(false);
        }

        /// <summary>
        /// Shows the start panel at once without a transition, restoring its scale and colour and
        /// pointing both node fields at it. It then loads the activity background and refreshes the
        /// button.
        /// </summary>
        public override void Refresh()
        {
            this.startGachaPanel.SetActive(true);
            ResetState(startGachaPanel);
            this.currentNode = startGachaPanel;
            this.lastNode = startGachaPanel;
            this.endGachaPanel.SetActive(false);

            NGUITools.LoadNGUITexture(Event_Gacha_bg + ModelInstance.Instance.acitivtyConfigService.sendHeartActivityId, panelBgTexture);
            this.RefreshGachBtn();
        }

        public void RefreshShowAvatar(ICharacterInfo avatar, List<IAvatarItem> items, IAvatarAnimation animation)
        {
        }

        /// <summary>
        /// Destroy is deferred until the end of the frame, so childCount stays fixed during the
        /// loop and every child is visited.
        /// </summary>
        void RemoveOldSkeletonAnimation(GameObject gameObj)
        {
            for (int i = 0; i < gameObj.transform.childCount; i++)
            {
                Destroy(gameObj.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Returns to the start panel ten seconds after it is started.
        /// </summary>
        private IEnumerator DelayResetGacha()
        {
            yield return new WaitForSeconds(10f);
            this.SetState(STATE_START, null);
        }


        /// <summary>
        /// Changing panel is only part of each state: STATE_START also refreshes the button and
        /// empties the avatar container, while STATE_ANI runs doneAction at once instead of after a
        /// transition.
        /// </summary>
        public void SetState(int state, Action doneAction)
        {
            switch (state)
            {
                case STATE_START:
                    {
                        // StopCoroutine with a string stops only runs that were started with the
                        // same string.
                        StopCoroutine("DelayResetGacha");
                        this.RefreshGachBtn();
                        SwitchTo(startGachaPanel, doneAction);
                        gachaResultItem.sprite2D = null;
                        NGUITools.DestroyChildren(avatarContainer.transform);
                        break;
                    }

                case STATE_END:
                    {
                        gachaResultItem.sprite2D = null;
                        SwitchTo(endGachaPanel, doneAction);
                        break;
                    }
                case STATE_ANI:
                    {
                        gachaResultItem.sprite2D = null;
                        StopCoroutine("DelayResetGacha");
                        if (doneAction != null)
                        {
                            doneAction();
                        }
                        this.gachaAnimator.SetInteger(STATE, 1);
                        this.gachaMC.state.SetAnimation(0, "TAP", false);
                        // Each time "TAP" completes, Replay starts it again, so the clip loops
                        // until TapSwfMC or a DelaySwf coroutine removes this handler.
                        this.gachaMC.state.Complete += Replay;
                        break;
                    }
                case STATE_SCOREUP:
                    {
                        SwitchTo(avatarItemPanel, doneAction);
                        gachaResultItem.sprite2D = null;
                        break;
                    }
            }
        }

        /// <summary>
        /// Seconds into track 0 of "anime_omoide" at which the result is revealed; both skipping
        /// and the frame callback act at this time.
        /// </summary>
        public float skipTime = 10.6f;

        /// <summary>
        /// Plays the start sound and restarts "TAP", which keeps the idle loop going.
        /// </summary>
        private void Replay(Spine.AnimationState state, int index, int loopcount)
        {
            //循环播放
            audioService.Play(AudioId.GachaStart);
            this.gachaMC.state.SetAnimation(0, "TAP", false);
        }

        /// <summary>
        /// Acts only before skipTime. It moves the track straight to skipTime, sets the animator to
        /// 3, and starts the draw. DelaySwfEnd removes all three handlers as soon as it is started,
        /// so OnFrameTrigger cannot call StartGacha a second time.
        /// </summary>
        public void SkipSwfMC()
        {
            if (this.gachaMC.state.GetCurrent(0).Time < skipTime)
            {
                //打开
                this.gachaAnimator.SetInteger(STATE, 3);
                StartCoroutine(DelaySwfEnd());
                this.gachaMC.state.GetCurrent(0).time = skipTime;
                StartGacha();
            }
        }

        /// <summary>
        /// Swaps the looping "TAP" for the opening clip. It moves the Complete handler from Replay
        /// to SwfEnd and adds the frame callback that reveals the result. The open sound is queued
        /// 1.1 seconds later through Loom.
        /// </summary>
        public void TapSwfMC()
        {
            NGUIMask.CurrentInstance.LockUI(0.7f);
            Loom.QueueOnMainThread(() =>
            {
                audioService.Play(AudioId.GachaOpen);
            }, 1.1f);
            this.gachaAnimator.SetInteger(STATE, 2);
            this.gachaMC.state.SetAnimation(0, "anime_omoide", false);
            this.gachaMC.state.Complete -= Replay;
            this.gachaMC.state.Complete += this.SwfEnd;
            this.gachaMC.state.TimeTo += this.OnFrameTrigger;
        }

        /// <summary>
        /// Ignores callbacks from other animation states and removes itself on the first time at or
        /// past skipTime. With skipTime 10.6, a callback at 10.58 does nothing and one at 10.62
        /// starts the draw, once only.
        /// </summary>
        private void OnFrameTrigger(Spine.AnimationState state, int index, float time)
        {
            if (this.gachaMC.state == state)
            {
                if (time >= skipTime)
                {
                    this.gachaMC.state.TimeTo -= this.OnFrameTrigger;
                    this.gachaAnimator.SetInteger(STATE, 3);
                    StartGacha();
                }
            }
        }

        /// <summary>
        /// The opening clip has ended; the gacha animator moves to state 4 after 0.2 seconds.
        /// </summary>
        private void SwfEnd(Spine.AnimationState state, int index, int loopcount)
        {
            StartCoroutine(DelaySwfEnd2(0.2f));
        }

        /// <summary>
        /// The handler removals run within StartCoroutine itself; state 4 follows one second later.
        /// </summary>
        IEnumerator DelaySwfEnd()
        {
            this.gachaMC.state.Complete -= this.SwfEnd;
            this.gachaMC.state.Complete -= this.Replay;
            this.gachaMC.state.TimeTo -= this.OnFrameTrigger;
            yield return new WaitForSeconds(1);
            this.gachaAnimator.SetInteger(STATE, 4);
        }

        /// <summary>
        /// Same as DelaySwfEnd but with a caller-chosen wait.
        /// </summary>
        IEnumerator DelaySwfEnd2(float delay)
        {
            this.gachaMC.state.Complete -= this.SwfEnd;
            this.gachaMC.state.Complete -= this.Replay;
            this.gachaMC.state.TimeTo -= this.OnFrameTrigger;
            yield return new WaitForSeconds(delay);
            this.gachaAnimator.SetInteger(STATE, 4);
        }

        /// <summary>
        /// Checks hearts again after the delay. With 120 hearts and cost 100, it leaves 20 and
        /// raises onGachaDone; with 80, nothing is raised. The button is refreshed in both cases.
        /// </summary>
        IEnumerator DelayGachaDone(float delayTime = 0)
        {
            yield return new WaitForSeconds(delayTime);
            if (this.avatarHeart >= this.cost)
            {
                this.avatarHeart -= this.cost;
                this.onGachaDone();
            }
            RefreshGachBtn();
        }


        /// <summary>
        /// Removes the ad forwarding added in Start before the delayed cancel event.
        /// </summary>
        public void OnCancel()
        {
            NGUIMask.CurrentInstance.LockUI(0.6f);
            if (adService != null)
            {
                adService.onFinishVedio -= this.onVedioAdFinish;
            }
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }

        /// <summary>
        /// Does nothing when the start panel is already current. Otherwise it switches without
        /// turning off the glow and then asks for a new-item check.
        /// </summary>
        public void BackToBase()
        {
            if (this.currentNode == startGachaPanel)
            {
                return;
            }
            StartCoroutine(SwitchWindow(currentNode, startGachaPanel, null));
            this.lastNode = currentNode;
            this.currentNode = startGachaPanel;
            checkHasNewItem();
        }


        /// <summary>
        /// Listeners fill the grid first. The "Scroll" object under the first child is hidden, then
        /// shown 0.2 seconds later, and the scroll view is reset so it starts at the top.
        /// </summary>
        public void OnClickAnnouncementButton()
        {
            setAnnouncementPanel();
            this.ShowWindow(announcement);
            announcement.transform.GetChild(0).Find("Scroll").gameObject.SetActive(false);
            StartCoroutine(SetScrollActive());
        }

        IEnumerator SetScrollActive()
        {
            yield return new WaitForSeconds(0.2f);
            announcement.transform.GetChild(0).Find("Scroll").gameObject.SetActive(true);
            this.announcementScrollView.ResetPosition();
        }

        /// <summary>
        /// Emptying the grid means the next open is filled from scratch by the listener.
        /// </summary>
        public void OnCloseAnnouncementButton()
        {
            NGUITools.DestroyChildren(announcementGrid.transform);
            this.HideWindow(announcement);
        }

        public void setAnnouncementPanel()
        {
            this.onSetAnnouncementPanel(announcementGrid, announcementItem);
        }


        /// <summary>
        /// The node fields change at once while the transition plays out over time, so currentNode
        /// names the target before it becomes visible.
        /// </summary>
        public void SwitchTo(GameObject newNode, Action showAction = null)
        {
            endLight.SetActive(false);
            StartCoroutine(SwitchWindow(currentNode, newNode, showAction));
            this.lastNode = this.currentNode;
            this.currentNode = newNode;
        }

        /// <summary>
        /// Timing depends on the nodes. Two different panels take 0.2 s for the hide plus 0.1 s
        /// after the show. Re-showing the same panel named "GachaStart" skips the hide and takes
        /// 0.1 s. The same panel named "GachaEnd" hides and waits 0.2 s plus an extra 0.5 s, so
        /// showAction runs after 0.8 s.
        /// </summary>
        private IEnumerator SwitchWindow(GameObject oldNode, GameObject newNode, Action showAction)
        {
            if (oldNode != newNode || newNode.name != "GachaStart")
            {
                this.TriggerAnimation(oldNode, ANIMATION_STATE_TRIGGER_HIDE);
                yield return new WaitForSeconds(0.2f);
            }

            if (oldNode == newNode && newNode.name == "GachaEnd")
            {
                yield return new WaitForSeconds(0.5f);
            }

            this.TriggerAnimation(newNode, ANIMATION_STATE_TRIGGER_SHOW);
            yield return new WaitForSeconds(0.1f);

            if (showAction != null)
            {
                showAction();
            }
        }


        private void ShowWindow(GameObject node)
        {
            this.TriggerAnimation(node, ANIMATION_STATE_TRIGGER_SHOW);
        }

        private void HideWindow(GameObject node)
        {
            this.TriggerAnimation(node, ANIMATION_STATE_TRIGGER_HIDE);
        }

        /// <summary>
        /// Resets scale to one and, when a widget is present, its colour to white, so a panel shown
        /// without its Show animation is not left shrunken or faded.
        /// </summary>
        private void ResetState(GameObject obj)
        {
            obj.transform.localScale = Vector3.one;

            UIWidget widget = obj.GetComponent<UIWidget>();
            if (widget)
            {
                widget.color = Color.white;
            }
        }

        /// <summary>
        /// Objects without an Animator are left untouched, not even activated. The object is made
        /// active before the trigger is set.
        /// </summary>
        private void TriggerAnimation(GameObject obj, string trigger)
        {
            Animator animator = obj.GetComponent<Animator>();
            if (animator == null)
            {
                return;
            }
            obj.SetActive(true);
            animator.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
            animator.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
            animator.SetTrigger(trigger);
        }

        /// <summary>
        /// When all are sold out, the button is disabled and the sold-out marker is shown;
        /// otherwise the reverse.
        /// </summary>
        public void SetSellUp(bool all_out)
        {
            this.GachaBtn.isEnabled = !all_out;
            this.sellUpNode.SetActive(all_out == true);
        }

        /// <summary>
        /// Once the countdown is running, the label is recomputed every 60 seconds of frame time.
        /// </summary>
        void Update()
        {
            if (!this.startUpdate)
            {
                return;
            }
            tick += Time.deltaTime;
            if (tick >= 60)
            {
                tick = 0;
                UpdateVedioCD();
            }
        }

        /// <summary>
        /// Handles three cases. When the ad has run out, the button shows the end text and stays
        /// disabled. When openDate has been reached, the button is enabled. Otherwise a countdown
        /// is shown and ticking starts. One minute is added so the label rounds up: 1 h 4 m 30 s
        /// left becomes 1:05:30 and shows "1:05", while 30 s left shows "0:01".
        /// </summary>
        public void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate, bool timesOut)
        {
            _lastRefreshGameTime = Time.realtimeSinceStartup;
            _lastRefreshDate = nowDate;
            _nextOpenDate = openDate;

            if (timesOut)
            {
                vedioBtnLabel.text = ModelInstance.Instance.localizationService.GetText("cm_end");
                vedioAdCollider.enabled = false;
                startUpdate = false;
                vedioOpen.SetActive(true);
                vedioAdCD.gameObject.SetActive(false);
                return;
            }

            vedioBtnLabel.text = ModelInstance.Instance.localizationService.GetText("event_gacha_ad");
            if (nowDate >= openDate)
            {
                vedioOpen.SetActive(true);
                vedioAdCD.gameObject.SetActive(false);
                vedioAdCollider.enabled = true;
                UISprite adSprite = vedioAdCollider.GetComponent<UISprite>();
                adSprite.color = new Color(1, 1, 1, 1);
                adSprite.enabled = true;
                return;
            }
            else
            {
                vedioOpen.SetActive(false);
                vedioAdCD.gameObject.SetActive(true);
                TimeSpan time = openDate - nowDate;
                TimeSpan timeOne = new TimeSpan(0, 1, 0);
                time = time.Add(timeOne);

                string minutes = time.Minutes < 10 ? "0" + time.Minutes : time.Minutes.ToString();

                vedioAdCD.text = time.Hours + ":" + minutes;
                this.startUpdate = true;
                vedioAdCollider.enabled = false;
                vedioAdCollider.GetComponent<UISprite>().enabled = false;
            }

        }

        /// <summary>
        /// Runs only while the object is active. It estimates the current date from the stored
        /// anchor plus real time elapsed and applies the same open or countdown rules as
        /// SetVedioAdActive.
        /// </summary>
        private void UpdateVedioCD()
        {
            if (base.gameObject != null && base.gameObject.activeInHierarchy)
            {
                DateTime nowDate = _lastRefreshDate.AddSeconds(Time.realtimeSinceStartup - _lastRefreshGameTime);
                if (nowDate >= _nextOpenDate)
                {
                    vedioOpen.SetActive(true);
                    vedioAdCD.gameObject.SetActive(false);
                    vedioAdCollider.enabled = true;
                    UISprite adSprite = vedioAdCollider.GetComponent<UISprite>();
                    adSprite.color = new Color(1, 1, 1, 1);
                    adSprite.enabled = true;
                    return;
                }
                else
                {
                    vedioOpen.SetActive(false);
                    vedioAdCD.gameObject.SetActive(true);
                    TimeSpan time = _nextOpenDate - nowDate;
                    TimeSpan timeOne = new TimeSpan(0, 1, 0);
                    time = time.Add(timeOne);

                    string minutes = time.Minutes < 10 ? "0" + time.Minutes : time.Minutes.ToString();

                    vedioAdCD.text = time.Hours + ":" + minutes;
                    this.startUpdate = true;
                    vedioAdCollider.enabled = false;
                    vedioAdCollider.GetComponent<UISprite>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Ignored unless the ad button is showing as open and the 0.6-second lock can be taken.
        /// </summary>
        public void OnShowVedioAd()
        {
            if (!vedioOpen.activeInHierarchy)
            {
                return;
            }

            if (!NGUIMask.CurrentInstance.LockUI(0.6f))
            {
                return;
            }
            this.onShowVedioAd();
        }

        /// <summary>
        /// Asks ResourcesReloadManager to release every GAF movie registered under this object.
        /// </summary>
        private void OnDestroy()
        {
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);
        }
    }
}
