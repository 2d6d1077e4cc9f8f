/*
 * Runs the pre-start popup shown before a level: the presenter fills the write-only text, avatar
 * and progress properties, then calls RefreshView, which pushes them into the widgets and picks
 * the special-event or normal layout. Button handlers first ask the base view's LockUI for a lock
 * and return early if it refuses, then raise events, sometimes after a short delay through
 * DelayInvoke. Buff slots keep two shared pieces of state: the selectedBuff id list and the
 * castCoin/castCurrency running totals, with onUpdateUI raised after most changes. A
 * rewarded-video countdown is kept locally from one server-supplied time plus elapsed real time,
 * and it re-queues itself until the ad opens.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Spine.Unity;
using UnityEngine;
using Object = UnityEngine.Object;
using calmefen;
using calmefen.Base;

#endregion

namespace TorreDor
{
	public class PreStartView : WireableView, IPreStartView
    {
	    public CurveLabel levelTitle;
        public UILabel subTitleLabel;
	    public UILabel energyAmountLabel;
	    public ObjectiveCollectionView objectiveIconsRoot;
        public UIButton startButton;
        public UIButton closeButton;
        public UIButton energyStartButton;

        /// <summary>
        /// Unlike the write-only properties below, which only reach the widgets when Refresh runs,
        /// this setter writes straight to the label, so it takes effect even without a refresh.
        /// </summary>
        public string subTitle { set { subTitleLabel.text = value; }}
	    /// <summary>
	    /// Each of these private-get properties is a value the presenter hands in ahead of time;
	    /// Refresh, SetNormalLevelState and ShowRecommendAvatar read them, so they must be set
	    /// before those calls to show current data.
	    /// </summary>
	    public string switchBtText { private get; set; }
	    public string energyAmountText { private get; set; }
	    public int energyAmount { private get; set; }
	    public string titleText { private get; set; }
	    public string buttonText { private get; set; }
	    public string energyButtonText { private get; set; }
	    public string talkText { private get; set; }
	    public int avatarID { private get; set; }
	    public string avatarSprite { private get; set; }
	    public string objectivesTitleText { private get; set; }
	    public string objectivesDescriptionText { private get; set; }
	    public string objectivesLabelText { private get; set; }

        public string itemdesc { get; set; }
        private string defaultItemDesc { get; set; }

	    /// <summary>
	    /// Passed to objectiveIconsRoot.InitIcons on each Refresh; it is not copied here, so the
	    /// presenter's list is used as it is at refresh time.
	    /// </summary>
	    public IList<ObjectiveProgress> progress { private get; set; }

	    public event Action onStart;
	    public event Action onCancel;
	    public event Action onAvatar;
	    public event Action<int> onDice;
        public event Action onBuyCurrency;
        public event Action onBuyCoin;
        public event Action onUpdateUI;
	    public event Action onSwitchAvatar;
	    public event Action onSerialRePre;       
	    public event Action onSerialBoxPre;        
 

		/// <summary>
		/// coin and currency are the player's balances used in the affordability checks in
		/// ClickBuffItem; castCoin and castCurrency are running totals that change as paid buffs
		/// are picked or dropped, and OnCancel sets both back to 0.
		/// </summary>
		public int coin { get; set; }
		public int castCoin { get; set; }
        public int currency { get; set; }
        public int castCurrency { get; set; }

		/// <summary>
		/// Ids of the buffs chosen so far; every add in this class is guarded by Contains, so each
		/// id appears at most once, and SetSkillItem clears it whenever the slots are rebuilt.
		/// </summary>
		private List<int> _selectedBuff = new List<int> ();
        public List<int> selectedBuff { get { return _selectedBuff; } }

        /// <summary>
        /// The escape key takes the same path as the close button, including its UI lock and the
        /// reset of pending costs.
        /// </summary>
        public void OnEsc()
		{
            OnCancel();
		}

        #region Level Type
        public GameObject panelDifficulty;
        public GameObject panelBoss;
        public GameObject normalTitleBg;
        public GameObject normalMiddleBg;
        public GameObject normalFrameBg;

        public FacebookContainerView facebookContainerUnity;

        public FacebookContainerView facebookContainer {
            get {
                return facebookContainerUnity;
            }
        }
        /// <summary>
        /// Holds -1 until the first RefreshView; mLevelType is read later by OnAvatar to ignore
        /// avatar clicks on special-event levels.
        /// </summary>
        private int mLevelNum = -1;
        private LevelType.TypeID mLevelType;
        /// <summary>
        /// Refresh runs first so the shared widgets and labels are reset before the level-type
        /// branch turns on the special or normal parts on top of them.
        /// </summary>
        public void RefreshView(int levelNum) {
            Refresh();
            mLevelNum = levelNum;
            mLevelType = LevelType.GetLevelType(levelNum);
            if (mLevelType == LevelType.TypeID.EventSpecial) {
                SetSpecialLevelState();
            } else {
                SetNormalLevelState();
            }
        }
        /// <summary>
        /// The difficulty panel and the normal backgrounds are mutually exclusive: turning the flag
        /// on hides all three normal background objects, and the objective icons get the same flag.
        /// </summary>
        public void SetDifficultyFlags(bool active) {
            panelDifficulty.SetActive(active);
            normalTitleBg.SetActive(!active);
            normalMiddleBg.SetActive(!active);
            normalFrameBg.SetActive(!active);
            objectiveIconsRoot.SetDifficultyFlags(active);
        }
        /// <summary>
        /// Same exchange as SetDifficultyFlags but for the boss panel; since both write the normal
        /// backgrounds, calling SetDifficultyFlags(false) after SetBossFlags(true) brings the
        /// normal backgrounds back while the boss panel stays on.
        /// </summary>
        public void SetBossFlags(bool active) {
            panelBoss.SetActive(active);
            normalTitleBg.SetActive(!active);
            normalMiddleBg.SetActive(!active);
            normalFrameBg.SetActive(!active);
            objectiveIconsRoot.SetBossFlags(active);
        }
        #endregion

        /// <summary>
        /// Resets the view to a base state: both chest skeletons start looping but with alpha 0 so
        /// they are hidden, special panels are off, buttons are on, and the stored texts and
        /// objective progress are written into their widgets.
        /// </summary>
        public override void Refresh()
        {
            boxPre.state.SetAnimation (0, "result1_2", true);
            boxPre.Skeleton.A = 0;
            boxLight.state.SetAnimation (0, "chest_light", true);
            boxLight.Skeleton.A = 0;
            UnlockUI();
            panelDifficulty.SetActive(false);
            panelBoss.SetActive(false);
            EnableButtons(true);
            switchBtLabel.text = switchBtText;
            levelTitle.SetText(titleText);
            energyAmountLabel.text = energyAmountText;
            // Only the no-energy case is handled here (the plain start button is shown); with
            // energyAmount of 1 or more the button choice is left as the last SetUseEnergy call
            // set it.
            if (energyAmount < 1)
                SetUseEnergy (false);
            objectiveIconsRoot.InitIcons(progress, false);
        }

        /// <summary>
        /// Special-event levels hide the recommendation node and the touch mask and show the
        /// limited marker instead.
        /// </summary>
        void SetSpecialLevelState() {
            recomNode.SetActive(false);
            touchMask.SetActive(false);
            limited.SetActive(true);
        }

	    private void SetNormalLevelState()
	    {
			recommendTalk.text = talkText;
			recommendAvatar.spriteName = avatarSprite;
	        recommendAvatar.MakePixelPerfect();
            // MakePixelPerfect sets the sprite to its native size first, and the scale of 1.6 is
            // applied on top of that native size.
            recommendAvatar.transform.localScale = new Vector3(1.6f, 1.6f, 1);

	        // The recommendation node only shows when a recommended avatar id greater than 0 was
	        // supplied.
	        recomNode.SetActive(avatarID > 0);
			touchMask.SetActive(false);
            limited.SetActive(false);
        }

        
        /// <summary>
        /// Pairs with OnEnable: the ad-finished handler is removed whenever the view is disabled,
        /// so a finished ad does not reach a hidden popup, and each enable adds it back once.
        /// </summary>
        void OnDisable()
        {
            if (AdService.Instance != null) {
                AdService.Instance.onFinishVedio -= HandleVedioAdFinish;    
            }
        }


		/// <summary>
		/// The long 4.5 lock keeps further taps out while the level starts; the buttons are
		/// disabled and onUpdateUI is raised before onStart, which is only invoked after a 0.2
		/// delay.
		/// </summary>
		public void OnStart()
		{
			if (!LockUI(4.5f)) return;
            EnableButtons(false);
            onUpdateUI();
            StartCoroutine(DelayInvoke(onStart, 0.2f));
		}

		/// <summary>
		/// Switches the avatar panel's clipping to texture-mask mode.
		/// </summary>
		void ResetMask() {
            AvatarMask.clipping = UIDrawCall.Clipping.TextureMask;
        }

		/// <summary>
		/// Turns on the touch mask object; Refresh and both level-state methods turn it off again.
		/// </summary>
		public void BeginLevel()
		{
			touchMask.SetActive(true);
		}

		/// <summary>
		/// Pending costs are zeroed before onUpdateUI so listeners see no outstanding charge;
		/// onCancel itself fires after a 0.2 delay, like onStart.
		/// </summary>
		public void OnCancel()
		{
			if (!LockUI(.4f)) return;
            castCurrency = 0;
            castCoin = 0;
            onUpdateUI();
            EnableButtons(false);
			StartCoroutine(DelayInvoke(onCancel, 0.2f));
		}

		void EnableButtons(bool enabled)
		{
			startButton.isEnabled = enabled;
			closeButton.isEnabled = enabled;
			energyStartButton.enabled = enabled;
		}
		/// <summary>
		/// Shows the first `stars` of three reached-star objects; e.g. stars = 2 turns on indexes 0
		/// and 1 and hides 2, and values of 3 or more show all three. reachedStars needs at least
		/// three entries.
		/// </summary>
		public void SetStars(int stars)
		{
			for (int i = 0; i < 3; i++)
			{
				NGUITools.SetActive(reachedStars[i], stars >= i + 1);
			}
		}

        #region 设置返回 星、目标分数 图标状态
        public UIWidget targetVisuals;
        public int targetVisualOffset;

        public GameObject reachedStarsGroup;
        public GameObject[] reachedStars;
        public float reachedStarsUpperPos;
        public float reachedStarsLowerPos;

        public GameObject targetStarsGroup;
        public GameObject[] targetStars;
        public GameObject targetFriendScoreGroup;
        public UI2DSprite targetFriendImage;
        public GameObject companionGroup;
        public Sprite defaultImage;

        public UILabel targetText;
        public UILabel companionText;
        public UILabel switchBtLabel;
        public UISprite companionIcon;

   
		/// <summary>
		/// Switches the target area to the friend-score form and falls back to defaultImage when no
		/// friend sprite is given.
		/// </summary>
		public void SetFriendTargetScore (Sprite sprite, string text)
		{
			NGUITools.SetActive(targetStarsGroup, false);
			NGUITools.SetActive(targetFriendScoreGroup, true);
			SetReachedStarPosition(reachedStarsUpperPos);
			SetTargetText(text);
            if (sprite != null)
            {
				targetFriendImage.sprite2D = sprite;
			}
			else
			{
				targetFriendImage.sprite2D = defaultImage;
			}
        }

		/// <summary>
		/// Exactly one target star object is lit, the one whose index equals currentStars; e.g.
		/// currentStars = 1 shows only targetStars[1], and a value outside 0..2 shows none.
		/// targetStars needs at least three entries.
		/// </summary>
		public void SetStarTarget(int currentStars, string text)
		{
			NGUITools.SetActive(targetStarsGroup, true);
			NGUITools.SetActive(targetFriendScoreGroup, false);
            SetReachedStarPosition(reachedStarsUpperPos);
			SetTargetText (text);
			for (int i = 0; i < 3; i++)
			{
				NGUITools.SetActive(targetStars[i], currentStars == i);
			}
		}

		/// <summary>
		/// Hides both target forms, uses the lower reached-star position and clears the target
		/// text.
		/// </summary>
		public void SetNoTarget()
		{
			NGUITools.SetActive(targetStarsGroup, false);
			NGUITools.SetActive(targetFriendScoreGroup, false);
            SetReachedStarPosition(reachedStarsLowerPos);
			SetTargetText("");
		}

		/// <summary>
		/// Only one of the two start buttons is visible at a time: the energy start button when
		/// useEnergy is true, the plain one otherwise.
		/// </summary>
		public void SetUseEnergy(bool useEnergy)
		{
			NGUITools.SetActive(startButton.gameObject, !useEnergy);
			NGUITools.SetActive(energyStartButton.gameObject, useEnergy);
        }
        private void SetReachedStarPosition(float y)
        {
        }        

		private void SetTargetText (string text)
		{
			targetText.text = text;
        }
        #endregion

        #region 串字奖励概览页面
        //需要值：差串字奖励、宝箱种类（金色OR棕色）、奖励串字的剩余数为多少、显示规则（按顺序显示当前顶排的三个奖励）

        public GameObject SerialVicRePre;
        public GameObject SerialVIcGoldBoxPre;
        public UILabel plusLabel;
        public SkeletonAnimation boxPre;
        public SkeletonAnimation boxLight;
        public UISprite bgSprite;
        public UISprite[] itemsOne;
        public UISprite[] itemsTwo;
        public UISprite[] itemsThree;

        public event Action<string> onSNSShareTest;

        public void HideSerialVic() {
            SerialVicRePre.SetActive(false);
            SerialVIcGoldBoxPre.SetActive(false);
            plusLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fills the streak-reward preview: the count label, the reward and box previews, the
        /// wording, the tint, the icon row matching the icon count, and the chest animation, then
        /// re-lays out the table.
        /// </summary>
        public void InitSerialVicBoutton(bool rewardPre, bool showBox, bool isGold, int serialCount, List<string> icons) {

            serialLabel.text = serialCount.ToString();
            SerialVicRePre.SetActive(rewardPre);
            SerialVIcGoldBoxPre.SetActive(showBox);
            // A count of 0 or 1 uses the second localization key; 2 or more uses the first.
            if (serialCount <= 1) {
                serialDesLabel.text = ModelInstance.Instance.localizationService.GetText("serialvic_prestart_reward_2");
            }
            else {
                serialDesLabel.text = ModelInstance.Instance.localizationService.GetText("serialvic_prestart_reward");
            }

            // A count below 1 greys the preview out: all three labels get an equal-channel outline
            // of 130/255 and the background swaps to the gray sprite; otherwise a fixed colored
            // tint and the normal sprite are used.
            if (serialCount < 1) {
                serialLabel.effectColor = new Color((float)130 / (float)255, (float)130 / (float)255, (float)130 / (float)255);
                serialDesLabel.effectColor = new Color((float)130 / (float)255, (float)130 / (float)255, (float)130 / (float)255);
                serialDesLabel2.effectColor = new Color((float)130 / (float)255, (float)130 / (float)255, (float)130 / (float)255);
                bgSprite.spriteName = "prestart_serialVic_preview_gray";
            }
            else {
                serialLabel.effectColor = new Color((float)231 / (float)255, (float)90 / (float)255, (float)110 / (float)255);
                serialDesLabel.effectColor = new Color((float)231 / (float)255, (float)90 / (float)255, (float)110 / (float)255);
                serialDesLabel2.effectColor = new Color((float)231 / (float)255, (float)90 / (float)255, (float)110 / (float)255);
                bgSprite.spriteName = "prestart_serialVic_preview";
            }
            // The plus sign is shown only when both the reward preview and the box preview are
            // shown.
            plusLabel.gameObject.SetActive(rewardPre & showBox);

            // Each icon count from 0 to 3 shows the matching row (one, two or three items) and
            // hides the other two; a list longer than three matches no case and leaves the rows as
            // they were.
            switch (icons.Count) {
                case 0:
                    itemsOne[0].transform.parent.gameObject.SetActive(false);
                    itemsTwo[0].transform.parent.gameObject.SetActive(false);
                    itemsThree[0].transform.parent.gameObject.SetActive(false);
                    break;
                case 1:
                    itemsOne[0].spriteName = icons[0];
                    itemsOne[0].transform.parent.gameObject.SetActive(true);
                    itemsTwo[0].transform.parent.gameObject.SetActive(false);
                    itemsThree[0].transform.parent.gameObject.SetActive(false);
                    break;
                case 2:
                    
                    itemsTwo[0].spriteName = icons[0];
                    itemsTwo[1].spriteName = icons[1];
                    itemsTwo[0].transform.parent.gameObject.SetActive(true);
                    itemsOne[0].transform.parent.gameObject.SetActive(false);
                    itemsThree[0].transform.parent.gameObject.SetActive(false);
                    break;
                case 3:
                    itemsThree[0].spriteName = icons[0];
                    itemsThree[1].spriteName = icons[1];
                    itemsThree[2].spriteName = icons[2];
                    itemsThree[0].transform.parent.gameObject.SetActive(true);
                    itemsTwo[0].transform.parent.gameObject.SetActive(false);
                    itemsOne[0].transform.parent.gameObject.SetActive(false);
                    break;
            }
            // The chest animation is only changed when the box is shown; isGold picks between the
            // two looping animations.
            if (showBox) {
                if (isGold) {
                    boxPre.state.SetAnimation(0, "result1_2", true);
                } else {
                    boxPre.state.SetAnimation(0, "result2_2", true);
                }
            }
            // Reposition arranges the table at once and repositionNow asks for another
            // arrangement, so rows switched on just above are placed too.
            serialTable.Reposition();
            serialTable.repositionNow = true;
        }

        IEnumerator DelayShow(GameObject obj, float delay) {
            yield return new WaitForSeconds(delay);
            obj.SetActive(true);
        }

        /// <summary>
        /// Both preview clicks share a 0.6 lock and are forwarded only when a listener is attached.
        /// </summary>
        public void OnClickSerialVicRePre () {
			if (!LockUI(.6f)) return;
            if (onSerialRePre != null) {
                onSerialRePre();
            }
           
        }

        public void OnClickSerialVIcBoxPre () {
			if (!LockUI(.6f)) return;
            if (onSerialBoxPre != null) {
                onSerialBoxPre();
            }

        }



        #endregion
        #region 制作马登场
        /// <summary>
        /// Avatar clicks are ignored on special-event levels; the lock is only taken when a
        /// listener exists, and the event fires after a 0.2 delay.
        /// </summary>
        public void OnAvatar()
        {
            if (mLevelType == LevelType.TypeID.EventSpecial) return;
            if (onAvatar != null) {
                if (!LockUI(0.4f)) return;
                StartCoroutine(DelayInvoke(onAvatar, 0.2f));
            }
        }
        #endregion
        /// <summary>
        /// Writes a buff into the slot at index 3 and, if that slot is not already selected, runs
        /// it through the normal selection path in ClickBuffItem, which also raises onUpdateUI.
        /// </summary>
        public  void SetBuffItem(Custem_Level_Item itemData)
        {   
            BuffItemStateController dcq = buffItemController[3];
            dcq.SetBuffInfo(itemData,false);
            if (!dcq.isSelected) {
                ClickBuffItem(dcq.gameObject,true);
            }
        }

        public GameObject recommendAvatarGameObj;
        public GameObject rewardLevelDes;

        /// <summary>
        /// Rebuilds every buff slot for a level: clears selectedBuff, resets the description, then
        /// either empties every slot on a treasure level or fills slot i from skillItems[i].
        /// </summary>
        public void SetSkillItem(List<Custem_Level_Item> skillItems,bool isNewLevel,int currLevel,List<int> unlockItem)
        {
            selectedBuff.Clear();
            buffDesc.text = itemdesc;
            defaultItemDesc = itemdesc;
            bool isRewardLevel =LevelType.IsTreasureLevel(currLevel);
            for (int i = 0; i < buffItemController.Length; i++)
            {
                BuffItemStateController controller =  buffItemController[i];
                controller.SetBGState(BuffItemStateController.BuffItemBGState.UnSelect);
                // On a treasure level every slot is emptied, the buff background is hidden, the
                // treasure description shown, and the recommended avatar is moved to x = -342; the
                // non-treasure branch puts it back at x = 0.
                if (isRewardLevel) {
                    controller.SetBuffInfo(null, false);
                    recommendAvatarGameObj.transform.localPosition = new Vector3(-342, recommendAvatarGameObj.transform.localPosition.y, 0.0f);
                    buffItemsBg.SetActive(false);
                    rewardLevelDes.SetActive(true);
                }
                else {
                  
                    buffItemsBg.SetActive(true);
                    rewardLevelDes.SetActive(false);
                    recommendAvatarGameObj.transform.localPosition = new Vector3(0, recommendAvatarGameObj.transform.localPosition.y, 0.0f);
                    // Slots past the end of skillItems are emptied; e.g. with 2 items and 4 slots,
                    // slots 2 and 3 get no data.
                    int acount = skillItems.Count;
                    if (i < acount) {
                        Custem_Level_Item itemData = skillItems[i];
                        // While ads are open the dice buff is preselected: it is toggled on, added
                        // to selectedBuff, and the cost label of slot 2 reads "Free", whichever
                        // slot the dice itself landed in.
                        if (itemData.item_id == PreStartMediator.DICE_BUFF_ID && isAdOpen) {
                            bool isUnlock = false;
                            // A slot is flagged as newly unlocked only when the matching
                            // unlockItem entry equals the current level and the level is new; e.g.
                            // unlockItem = [5, 8], currLevel 8, isNewLevel true marks slot 1 only.
                            // A shorter unlockItem list leaves later slots unflagged.
                            if (unlockItem.Count>i) {
                                isUnlock = unlockItem[i] == currLevel && isNewLevel;
                            }
                            controller.SetBuffInfo(itemData,isUnlock);
                            if (!selectedBuff.Contains(PreStartMediator.DICE_BUFF_ID)) {
                                selectedBuff.Add(PreStartMediator.DICE_BUFF_ID);
                            }
                            controller.SetBGState(BuffItemStateController.BuffItemBGState.Select);
                            controller.SetBuffToggle(BuffItemStateController.BuffToggleState.Toggle);
                            buffItemController[2].cost.text = "Free";

                        }
                        else {
                            bool isUnlock = false;
                            if (unlockItem.Count > i) {
                                isUnlock = unlockItem[i] == currLevel && isNewLevel;
                            }
                            controller.SetBuffInfo(itemData,isUnlock);
                            controller.SetBuffToggle(BuffItemStateController.BuffToggleState.UnToggle);
                        }

                    }
                    else {
                        controller.SetBuffInfo(null, false);
                        controller.SetBuffToggle(BuffItemStateController.BuffToggleState.UnToggle);
                    }

                }
               
              
            }
        }
        /// <summary>
        /// Loads the avatar prefab by id under "Prefabs/Avatar/" and returns a new instance of it;
        /// the caller parents and places it.
        /// </summary>
        private GameObject GetAvatarByID(int id) {
			
			return Instantiate (calmefen.ResourcesEx.LoadResourcesOrLocal ("Prefabs/Avatar/" + id) as GameObject);

        }

		/// <summary>
		/// Replaces the shown avatar: old children of the container are destroyed, the theme
		/// background swapped, a new animated avatar added at scale 0.7, and the recommendation
		/// shown or hidden before the score is written.
		/// </summary>
		public void RefreshShowAvatar(ICharacterInfo avatar,
			                          List<IAvatarItem> items,
			                          int miniID, IAvatarAnimation animation,int totalScoreUp)
		{
            RemoveOldAnimation(avatarShowContainer);
			ChangeAvatarBg (avatar.themeID);
			AddAvatarTo (avatar.id, items, animation, avatarShowContainer.transform, new Vector3 (0.7f, 0.7f, 1), miniID);
			// The recommendation is shown only when the avatar and the recommended avatar fall in
			// different groups by integer division; e.g. with a limit of 100, ids 105 and 130 both
			// give group 1, so it is hidden.
			ShowRecommendAvatar (avatar.id / CharacterConstants.CHARACTER_NUM_LIMIT != avatarID / CharacterConstants.CHARACTER_NUM_LIMIT);
			RefreshTotalScoreUp (totalScoreUp);

		}
        /// <summary>
        /// 显示图片形式的玩法头像
        /// </summary>
        /// <param name="avatar"></param>
        /// <param name="totalScoreUp"></param>
		public void RefreshShowAvatarTexture(ICharacterInfo avatar,int totalScoreUp)
        {
            // The image-based variant of RefreshShowAvatar: instead of instantiating an animated
            // prefab it loads a texture from "AvatarShadow/" plus the id into currentAvatar, then
            // applies the same recommendation and score logic.
            ChangeAvatarBg(avatar.themeID);

            NGUITools.LoadNGUITexture("AvatarShadow/" + avatar.id, currentAvatar);


            ShowRecommendAvatar(avatar.id / CharacterConstants.CHARACTER_NUM_LIMIT != avatarID / CharacterConstants.CHARACTER_NUM_LIMIT);
            RefreshTotalScoreUp(totalScoreUp);

        }
        /// <summary>
        /// 刷新得分的玩法分数 totalScoreUp
        /// </summary>
        /// <param name="total"></param>
        void RefreshTotalScoreUp(int total) {
            scoreUp.text = total.ToString();
        }
		public UILabel buffDesc;
        public UILabel recommendTalk;
        public UISprite recommendAvatar;
        public UITexture currentAvatar;
        public GameObject switchAvatar;
        public GameObject noSwithAvatar;
        public UITexture recommendAvatar_1;
        public UILabel scoreUp;

	   
        /// <summary>
        /// Shows or hides the recommendation block and swaps between the switch and no-switch
        /// controls; the talk label is 400 wide when the recommended avatar is shown and 500 wide
        /// when it is not.
        /// </summary>
        private void ShowRecommendAvatar(bool show)
        {
            recommendTalk.text = talkText;

			if (show) {
				recommendTalk.SetDimensions (400, 106);
			} else {
				recommendTalk.SetDimensions (500, 106);
			}

            recommendAvatar.transform.parent.gameObject.SetActive(show);
            if (show)
            {
                switchAvatar.SetActive(true);
                noSwithAvatar.SetActive(false);
            }
            else
            {
                switchAvatar.SetActive(false);
                noSwithAvatar.SetActive(true);
            }
            // The recommended avatar texture is only loaded for ids above 0, so an id of 0 leaves
            // whatever texture was loaded before.
            if (avatarID>0) {
                NGUITools.LoadNGUITexture("AvatarShadow/" + avatarID, recommendAvatar_1);
            }

        }
        #region 左侧显示玩法相关函数
        public UIPanel AvatarMask;
        public UISprite avatarBg;
		public GameObject recomNode;
		public GameObject avatarShowContainer;
        public GameObject touchMask;
		public GameObject limited;
        #endregion

        public void SetMiniLevelsProgress(List<int> states) {
        }

        /// <summary>
        /// Builds the avatar: the item ids and miniID select the animation layers, which are set on
        /// the prefab's FrameAnimation with the arguments 70 and true. The prefab must carry a
        /// FrameAnimation component.
        /// </summary>
        private void AddAvatarTo(int avatarID, List<IAvatarItem> items,
			IAvatarAnimation animation, Transform parent, Vector3 scale,
			int miniID)
		{
			List<int> itemIDs = GetItemIDs(items);
			GameObject go = GetAvatarByID (avatarID);
			FrameAnimation anim = go.GetComponent<FrameAnimation> ();
			Dictionary<int, IAnimationLayer> layer = animation.GetFrameAnimation (itemIDs, miniID);
			anim.SetAnimationLayer (layer, 70, true);
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = scale;
			go.gameObject.SetActive (true);
			// The instance is named after the avatar id, so the container's child can be found by
			// id.
			go.name = avatarID.ToString ();
        }

        private List<int> GetItemIDs(List<IAvatarItem> items)
        {
            List<int> itemIDs = new List<int>();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                itemIDs.Add(item.id);
            }
            return itemIDs;
        }

		/// <summary>
		/// Unity's Object.Destroy takes effect at the end of the frame, so childCount stays the
		/// same during the loop and indexing up to it reaches every child.
		/// </summary>
		private void RemoveOldAnimation(GameObject gameObj){
			for(int i = 0; i < gameObj.transform.childCount; i ++){
				Object.Destroy (gameObj.transform.GetChild (i).gameObject);
			}
		}
        /// <summary>
        /// The background sprite name is "avatar_theme_" followed by the theme id, e.g. theme 3
        /// selects "avatar_theme_3".
        /// </summary>
        private void ChangeAvatarBg(int themeID)
        {
            avatarBg.spriteName = "avatar_theme_" + themeID;
        }
        public UILabel serialLabel;
        public UILabel serialDesLabel;
        public UILabel serialDesLabel2;
        public UITable serialTable;
		public BuffItemStateController[] buffItemController;
        public GameObject buffItemsBg;

		public void SetAvatatBtn(bool visible)
		{

		}

        /// <summary>
        /// 玩法表情选择按钮的事件
        /// </summary>
        /// <param name="go"></param>
        public void OnClickBuffItem(GameObject go)
        {
            // The click handler only adds a short lock; the selection rules are in ClickBuffItem.
            if (!LockUI(.2f)) return;
            ClickBuffItem(go, false);
        }

        public void OnSwitcAvatar()
        {
            // A one-second lock guards the switch; the event is raised at once and only when a
            // listener exists.
            if (!LockUI(1f)) return;
            if (onSwitchAvatar != null) {
                onSwitchAvatar();
            }
        }
      

        /// <summary>
        /// Builds a fresh list from the slots' own selected flags, not from selectedBuff, so the
        /// two can be compared or used separately.
        /// </summary>
        public List<int>  getSelectedBuff() {
            List<int> ite = new List<int>();
            foreach (BuffItemStateController item in buffItemController) {
                if (item.isSelected) {
                    ite.Add(item.itemData.item_id);
                }
            }
            return ite;
        }

        /// <summary>
        /// Toggles one buff slot and keeps selectedBuff and the cast totals in step with it; slots
        /// without data do nothing but still raise onUpdateUI.
        /// </summary>
        public void ClickBuffItem(GameObject go,bool diceResult)
        {
            BuffItemStateController selectItem = go.GetComponent<BuffItemStateController>();
            if (selectItem.itemData != null)
            {
                // The dice buff while ads are open is a free toggle: it only syncs selectedBuff
                // and returns before onUpdateUI, so no cost is recorded and no update is raised.
                if (selectItem.itemData.item_id == PreStartMediator.DICE_BUFF_ID && isAdOpen)
                {
                    selectItem.SetBuffToggle();
                    if (selectItem.isSelected) {
                        if (!selectedBuff.Contains(PreStartMediator.DICE_BUFF_ID)) {
                            selectedBuff.Add(PreStartMediator.DICE_BUFF_ID);
                        }
                    }
                    else {
                        if (selectedBuff.Contains(PreStartMediator.DICE_BUFF_ID)) {
                            selectedBuff.Remove(PreStartMediator.DICE_BUFF_ID);
                        }
                    }
                    return;
                }
                //有剩余量
                if(selectItem.itemData.num > 0)
                {
                    // Slots with stock toggle freely; the label previews the stock after use, e.g.
                    // num 3 shows 2 while selected and 3 again once deselected.
                    selectItem.SetBuffToggle();
                    if(selectItem.currentToggleState == BuffItemStateController.BuffToggleState.Toggle)
                    {
                        int curritemid = selectItem.itemData.item_id;
                        selectItem.num_label.text = (selectItem.itemData.num -1).ToString();
						
						if (!selectedBuff.Contains(curritemid)) {
							selectedBuff.Add(curritemid);
						}
                        buffDesc.text = selectItem.itemData.item_desc;
                    }
                    else 
                    {
                        int curritemid = selectItem.itemData.item_id;
                        selectItem.num_label.text = selectItem.itemData.num.ToString();
                        if (selectedBuff.Contains(curritemid))
                        {
                            selectedBuff.Remove(curritemid);
                        }
                        // Deselecting puts back the description saved in SetSkillItem.
                        buffDesc.text = defaultItemDesc;
                    }
                }else //没有剩余量，必须花钱
                {
                    //显示选中的时候要反选
                    if (selectItem.currentToggleState == BuffItemStateController.BuffToggleState.Toggle)
                    {
                        // Deselecting a paid slot adds its cost back to the matching total, e.g. a
                        // currency item costing 50 moves castCurrency from -50 to 0. costtype 1 is
                        // charged to currency; every other value goes to coin.
                        selectItem.SetBuffToggle();
                        int curritemid = selectItem.itemData.item_id;
                        if (selectedBuff.Contains(curritemid))
                        {
                            selectedBuff.Remove(curritemid);
                        }
                        if (selectItem.itemData.costtype == 1)
                        {
                            castCurrency += selectItem.itemData.item_cost;
                        }
                        else
                        {
                            castCoin += selectItem.itemData.item_cost;
                        }
                        buffDesc.text = defaultItemDesc;
                    }else {
                        if (selectItem.itemData.costtype == 1)
						{//扣砖石

                            // Selection is allowed only when the cost is at most the balance; e.g.
                            // cost 50 and currency 80 selects it and castCurrency goes from 0 to
                            // -50, while currency 40 raises onBuyCurrency instead and leaves the
                            // slot off.
                            if(selectItem.itemData.item_cost <= currency)
                            {
                                selectItem.SetBuffToggle();
                                int curritemid = selectItem.itemData.item_id;
						
                                if (!selectedBuff.Contains(curritemid)) {
                                    selectedBuff.Add(curritemid);
                                }
                                castCurrency -= selectItem.itemData.item_cost;
                                buffDesc.text = selectItem.itemData.item_desc;
                            }
                            else
                            {//打开购买砖石界面
                                onBuyCurrency();
                            }
						}
						else
						{//扣金币
                            // Same rule as the currency branch, but checked against coin, recorded
                            // in castCoin, and falling back to onBuyCoin.
                            if(selectItem.itemData.item_cost <= coin)
                            {
                                selectItem.SetBuffToggle();
                                int curritemid = selectItem.itemData.item_id;
						
                                if (!selectedBuff.Contains(curritemid)) {
                                    selectedBuff.Add(curritemid);
                                }
                                castCoin -= selectItem.itemData.item_cost;
                                buffDesc.text = selectItem.itemData.item_desc;
                            }
                            else
                            {//打开购买金币先界面
                                onBuyCoin();
                            }
						}
                    }
                   

                }
            }
            // Raised after every path except the dice early return, so listeners can redraw
            // balances from castCoin and castCurrency.
            onUpdateUI();
        }


        /// <summary>
        /// Highlights the background of the given slot and un-highlights every other slot that has
        /// data; slots without data are left alone.
        /// </summary>
        private void SetItemState(BuffItemStateController selectItem)
		{
			for (int i = 0; i < buffItemController.Length; i++) 
			{
				BuffItemStateController controller =  buffItemController[i].GetComponentInChildren<BuffItemStateController>();
				if (controller.itemData != null) {
					if (selectItem == controller)
						controller.SetBGState (BuffItemStateController.BuffItemBGState.Select);
					else
						controller.SetBGState (BuffItemStateController.BuffItemBGState.UnSelect);
				}


            }
        }

        /// <summary>
        /// Takes a screenshot and hands its file path to onSNSShareTest; the lock and capture only
        /// happen when a listener is attached.
        /// </summary>
        private void SNSShare() {
            if (!LockUI(.6f)) return;
            if (onSNSShareTest != null) {
                StartCoroutine(TakeViewShot((path) => {
                    onSNSShareTest(path);
                }));
            }
        }
        
        /// <summary>
        /// Waits for the end of the frame so the frame has finished rendering, reads the screen
        /// into an RGB24 texture, writes it as a PNG under persistentDataPath, and after a
        /// 0.2-second wait passes the path to `done`.
        /// </summary>
        IEnumerator TakeViewShot(System.Action<string> done)
        {
            // Wait untill the rendering is complete
            yield return new WaitForEndOfFrame();
           

            float screen_width = Screen.width;
            float screen_height = Screen.height;
            float real_width = screen_width;
            float real_height = screen_height;
            float real_x = 0;
            float real_y = 0;
                        // The capture size starts at the screen size, so the centring offsets come
                        // to 0; e.g. a 1920x1080 screen reads the rectangle at (0,0) sized
                        // 1920x1080. The negative-offset checks only trim the rectangle when an
                        // offset is below 0.
                        real_width = Mathf.Min(real_width, screen_width);
                        real_height = Mathf.Min(real_height, screen_height);
                        real_x = (screen_width - real_width)/2f ;
                        real_y = (screen_height - real_height)/2f;
                        if (real_x<0) {
                            real_width += real_x;
                            real_x = 0;
                        }
                        if (real_y<0) {
                            real_height += real_y;
                            real_y = 0;
                        }
            // Wait for rendering to finish
            yield return new WaitForEndOfFrame();
            // Create a texture in RGB24 format
            Texture2D tex = new Texture2D((int)real_width, (int)real_height, TextureFormat.RGB24, false);
            // Read screen contents into the texture           
            tex.ReadPixels(new Rect((int)real_x, (int)real_y, (int)real_width, ((int)real_height)), 0, 0);
            // Apply uploads the read pixels; the texture is destroyed right after encoding because
            // only the PNG bytes are kept.
            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();
            Object.Destroy(tex);
            // The timestamp gives each file a distinct name, e.g. screen_1920x1080_ followed by
            // the date and time down to seconds.
            string name = String.Format("screen_{0}x{1}_{2}.png", (int)real_width, (int)real_height,DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
            string path = Application.persistentDataPath + "/" + name;
            File.WriteAllBytes(path, bytes);
            // The path is handed on after a short extra wait.
            yield return new WaitForSeconds(0.2f);
            if (done != null) {
                done(path);
            }
            
        }



        #region 看广告取军旗 关于拿棋子对应的军旗

        /// <summary>
        /// While true, the dice buff is treated as granted by the ad: SetSkillItem preselects it
        /// and ClickBuffItem toggles it without any cost.
        /// </summary>
        public bool isAdOpen { get; set; } = false;

        /// <summary>
        /// 视频广告播放完毕的回调
        /// </summary>
        public event Action onVedioAdFinish;
        
        /// <summary>
        /// Raised by OnPlayAd when the ad button is pressed.
        /// </summary>
        public event Action onShowVedioAd;

        /// <summary>
        /// Subscribes only if the ad service instance exists at enable time; OnDisable removes the
        /// same handler.
        /// </summary>
        void OnEnable()
        {
            if (AdService.Instance != null) {
                AdService.Instance.onFinishVedio += HandleVedioAdFinish;    
            }
            
        }

        /// <summary>
        /// Forwards the ad service's finish callback to this view's own event, only when someone
        /// listens.
        /// </summary>
        private void HandleVedioAdFinish()
        {
            if (onVedioAdFinish != null) {
                onVedioAdFinish();
            }
        }

        public Collider vedioAdCollider;
        public UILabel vedioAdCD;
        public UILabel vedioAdOK;

        /// <summary>
        /// These three fields let the countdown advance without new server time: the last supplied
        /// date plus the real time elapsed since it was stored gives the current date.
        /// </summary>
        private DateTime _lastRefreshDate = new DateTime ();
        private DateTime _nextOpenDate = new DateTime ();

        private float _lastRefreshGameTime;
		/// <summary>
		/// Stores the reference date and time, then either shows the ready state with the collider
		/// enabled, or shows the remaining time, disables the collider and queues UpdateVedioCD
		/// through Loom with the argument 60.
		/// </summary>
		public void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate)
	    {
			_lastRefreshGameTime = Time.realtimeSinceStartup;
			_lastRefreshDate = nowDate;
			_nextOpenDate = openDate;
			vedioAdCollider.gameObject.SetActive (active);
	        if (nowDate >= openDate) {
	            vedioAdCD.gameObject.SetActive(false);
                vedioAdOK.gameObject.SetActive(true);
                vedioAdCollider.enabled = true;
	            vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);

	        }else {
                vedioAdCD.gameObject.SetActive(true);
                vedioAdOK.gameObject.SetActive(false);
                // One minute is added before formatting so the display rounds up; e.g. 1 h 5 min
                // 30 s left becomes 1 h 6 min 30 s and shows "1:06". Minutes below 10 are
                // zero-padded.
                TimeSpan ts = (openDate - nowDate);
                TimeSpan addTemp = new TimeSpan (0, 1, 0);
                ts = ts.Add (addTemp);
				var mintutes = ts.Minutes < 10 ? ("0" + ts.Minutes) : ts.Minutes.ToString ();
                vedioAdCD.text = ts.Hours + ":" + mintutes;
                Loom.QueueOnMainThread (UpdateVedioCD, 60);
                vedioAdCollider.enabled = false;
                vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
            }
        }

        /// <summary>
        /// Recomputes now from the stored date plus elapsed realtimeSinceStartup, e.g. a date
        /// stored 90 s ago counts as 90 s later, then either switches to the ready state or redraws
        /// the countdown and queues itself again. It only acts while the object is active in the
        /// hierarchy.
        /// </summary>
        void UpdateVedioCD () {
            // Any exception in the update is caught and ignored, which also ends the re-queue
            // chain for that run.
            try {
                if (gameObject != null && gameObject.activeInHierarchy) {
					var deltaSecond = Time.realtimeSinceStartup - _lastRefreshGameTime;
					var nowDate = _lastRefreshDate.AddSeconds (deltaSecond);
                    if (nowDate >= _nextOpenDate) {
                        vedioAdCD.gameObject.SetActive(false);
                        vedioAdOK.gameObject.SetActive(true);
                        vedioAdCollider.enabled = true;
                        vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);

                    } else {
                        vedioAdCD.gameObject.SetActive(true);
                        vedioAdOK.gameObject.SetActive(false);
                        TimeSpan ts = (_nextOpenDate - nowDate);
                        TimeSpan addTemp = new TimeSpan(0, 1, 0);
                        ts = ts.Add(addTemp);
                        var mintutes = ts.Minutes < 10 ? ("0" + ts.Minutes) : ts.Minutes.ToString();
                        vedioAdCD.text = ts.Hours + ":" + mintutes;
                        Loom.QueueOnMainThread(UpdateVedioCD, 60);
                        vedioAdCollider.enabled = false;
                        vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
                    }
                }
            }
            catch (Exception) { }

        }
        //选中按钮
        public void ConfirmShowVedioAd()
        {
            // Works on slot 2 only. If the slot was already selected before ads opened, its stock
            // label and description are restored, or its cost is refunded when it had no stock; in
            // every other case the slot is forced on and its id added. The cost label reads "Free"
            // either way.
            BuffItemStateController selectItem = buffItemController[2];
            if (selectItem.isSelected && !isAdOpen) {
                if (selectItem.itemData.num > 0) {
                    selectItem.num_label.text = selectItem.itemData.num.ToString();
                        buffDesc.text = selectItem.itemData.item_desc;
                } else {
                    if (selectItem.itemData.costtype == 1) {
                        castCurrency += selectItem.itemData.item_cost;
                    } else {
                        castCoin += selectItem.itemData.item_cost;
                    }
                    buffDesc.text = defaultItemDesc;
                }
            } else {
                buffItemController[2].SetBuffToggle(BuffItemStateController.BuffToggleState.Toggle);
                int curritemid = buffItemController[2].itemData.item_id;
                if (!selectedBuff.Contains(curritemid)) {
                    selectedBuff.Add(curritemid);
                }
            }
            buffItemController[2].cost.text = "Free";
        }

        //设置图标
        public void SetAdBtnState() {
        }

        /// <summary>
        /// Only raises onShowVedioAd; what plays the ad and when it finishes arrive back through
        /// the ad service and onVedioAdFinish.
        /// </summary>
        public void OnPlayAd()
        {
            if (onShowVedioAd != null) {
                onShowVedioAd();
            }
        }

        #endregion
    }
}
