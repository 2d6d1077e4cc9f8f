/*
 * Plays the in-stage UI animations: star flights, a heart flying to the start button, a skill
 * movie clip, a companion head fly-out, and a round-start sequence where objective and item icons
 * are laid out and item icons then fly to targets. PlayRoundObjectiveAndItems stores the buff data
 * and item lists in fields, builds icons under slot groups chosen by list length, then starts a
 * timed coroutine whose flights read those same fields and raise onFlyItemDone per finished item.
 * Each flight converts start and end into aniPanel's local space and moves the object with an
 * easing function.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Strange.Mediators;
using Alsanor.Utils;
using GAF.Core;

namespace TorreDor
{
    public class UIAnimationView : MediatableView, IUIAnimation
    {
        /// <summary>
        /// Added to the bottom bar's local y, and top_Y_Offset to the top bar's, only when
        /// ForIPhoneX finds a tall screen.
        /// </summary>
        [SerializeField]
        public float bottom_Y_Offset = 80f;
        [SerializeField]
        public float top_Y_Offset = -100f;

        /// <summary>
        /// Integer parameter name set on all three item/objective animators; 0 is the idle value
        /// they are reset to before and after each round sequence.
        /// </summary>
        private string STATE = "state";
        public event System.Action OnClose;

        /// <summary>
        /// Shared coordinate space for every flight: flying objects are reparented here so start
        /// and end positions are both read as local positions under it.
        /// </summary>
        public GameObject aniPanel;

        #region star
        /// <summary>
        /// Indexed by star number minus one, so the array must hold at least as many animators as
        /// the highest star number passed to PlayStageStarFlyAni.
        /// </summary>
        public Animator[] flyStarAnimators;
        #endregion

        #region app heart
        public GameObject heartSprite;
        public GameObject startBtn;
        public float heartFlyTime;
        /// <summary>
        /// Position and parent that the heart is put back to after each flight, so a later flight
        /// starts from the same place.
        /// </summary>
        public Vector3 originHeartPos;
        public Transform originHeartParent;
        #endregion

        #region stage skill: change color
        public GAFMovieClip changeAllColor;
        public Animation wonFlyBar;
        public GameObject bottomBar;
        public GameObject topBar;
        #endregion

        const string AVATAR_COMPANION_HEAD_PATH = "Materials/companion_skill_";
        /// <summary>
        /// Every entry receives the same sprite in SetAvatarHead.
        /// </summary>
        public UI2DSprite[] companionAvatarHead;
        public Animator companionAvatarAnimator;
        /// <summary>
        /// Seconds the companion head stays in the FlyOut state before being switched to FlyIn.
        /// </summary>
        public float companionHeadShowTime;


        #region item and objective animation
        /// <summary>
        /// Slot groups of different lengths; the group whose length equals the objective count is
        /// chosen, so the four lengths are expected to differ.
        /// </summary>
        public GameObject[] objectivesOne;
        public GameObject[] objectivesTwo;
        public GameObject[] objectivesThree;
        public GameObject[] objectivesFour;
        public GameObject objectiveIconPrefab;

        public GameObject[] itemsOne;
        public GameObject[] itemsTwo;
        public GameObject[] itemsThree;
        public GameObject[] itemsFour;
        public GameObject itemIconPrefab;

        public GameObject[] itemsOne_victory;
        public GameObject[] itemsTwo_victory;
        public GameObject[] itemsThree_victory;
        public GameObject[] itemsFour_victory;

        /// <summary>
        /// Indexed by the int value of an ITEM_FLY_ID taken from item_target_map, so its order must
        /// follow that enum's values.
        /// </summary>
        public GameObject[] itemFlyTargets;

        /// <summary>
        /// Round sequence timing: delayPlayTime before the animators start, delayFlyItemTime before
        /// flights begin, flyIntervalTime between launches, flyItemTime for each flight.
        /// </summary>
        public float delayPlayTime;
        public float delayFlyItemTime;
        public float flyItemTime;

        public float flyIntervalTime;
        public Animator itemsAnimator;
        public Animator itemsAnimator_SerialVic;
        public Animator objectiveAnimator;
        /// <summary>
        /// Raised with the buff ID once an item's flight coroutine finishes; it is not raised for
        /// buffs skipped because their type has no fly target.
        /// </summary>
        public event System.Action<int> onFlyItemDone;

        #endregion

        /// <summary>
        /// Parallel to itemIcons: the i-th ID belongs to the icon placed in the i-th slot, and
        /// PlayItemsFlyAnimation pairs them by index.
        /// </summary>
        private List<int> itemIDs;
        private List<string> itemIcons;
        private List<int> itemIds_serialVic;
        private List<string> itemIcons_serialVic;

        /// <summary>
        /// Used only to turn an item's buff ID into its BuffTypeID when choosing a fly target.
        /// </summary>
        private IBuffDic buffDic;

        // item- target map after dividing
        public static Dictionary<BuffTypeID, ITEM_FLY_ID> item_target_map = new Dictionary<BuffTypeID, ITEM_FLY_ID>()
        {
            // move
            {BuffTypeID.ADD_MOVE, ITEM_FLY_ID.Moves},

            // companion frame 
            {BuffTypeID.ADD_SCORE, ITEM_FLY_ID.Companion},

            // skill charge
            {BuffTypeID.ADD_SKILL_CHARGE, ITEM_FLY_ID.Charge},
            {BuffTypeID.INIT_SKILL_CHARGE, ITEM_FLY_ID.Charge},

            // companion damage
            {BuffTypeID.COLOR_ADD_SCORE, ITEM_FLY_ID.Companion},
            {BuffTypeID.BOMB_ADD_SCORE, ITEM_FLY_ID.Companion},
            {BuffTypeID.BLOCK_ADD_SCORE, ITEM_FLY_ID.Companion},

            // skill
            {BuffTypeID.COLOR_CHARGE, ITEM_FLY_ID.Charge},
            {BuffTypeID.BOMB_CHARGE, ITEM_FLY_ID.Charge},
            {BuffTypeID.BLOCK_CHARGE, ITEM_FLY_ID.Charge},
            {BuffTypeID.COMBO_BOMB, ITEM_FLY_ID.Companion},
            {BuffTypeID.REMOVE4_BOMB, ITEM_FLY_ID.Companion},
            {BuffTypeID.COLOR_BOMB, ITEM_FLY_ID.Companion},
            {BuffTypeID.BLOCK_BOMB, ITEM_FLY_ID.Companion},
            {BuffTypeID.COLOR_RANDOM_BOMB, ITEM_FLY_ID.Companion},

            // stunned 
            {BuffTypeID.BOSS_DEFEAT_ADD_SCORE, ITEM_FLY_ID.Companion},
            {BuffTypeID.BOSS_STUNNED_DAMAGE, ITEM_FLY_ID.Companion},
            {BuffTypeID.BOSS_HIT_CHARGE, ITEM_FLY_ID.Charge},
            {BuffTypeID.BOSS_STUNNED_CHARGE, ITEM_FLY_ID.Charge},
            {BuffTypeID.BOSS_BOMB_STUNNED_MORE, ITEM_FLY_ID.Companion},
            {BuffTypeID.BOSS_REMOVE4_STUNNED_MORE, ITEM_FLY_ID.Companion},

            // boss cause move
            {BuffTypeID.FREEZE_MOVE_BY_COMBO, ITEM_FLY_ID.Moves},
            {BuffTypeID.FREEZE_MOVE_AT_START, ITEM_FLY_ID.Moves},
            {BuffTypeID.FREEZE_MOVE_BY_COMPANION_SKILL, ITEM_FLY_ID.Moves},
            {BuffTypeID.FREEZE_MOVE_BY_COLOR, ITEM_FLY_ID.Moves},
            {BuffTypeID.FREEZE_MOVE_BY_BLOCK, ITEM_FLY_ID.Moves},

            {BuffTypeID.FREE_BOOST, ITEM_FLY_ID.Boosts},
            {BuffTypeID.BOSS_STUNNED_AT_START, ITEM_FLY_ID.Companion},

            // b2 buff
            {BuffTypeID.BLOCK_RANDOM_BOMB, ITEM_FLY_ID.Companion},
            {BuffTypeID.INIT_SKILL_CHARGE_AND_SPEED_UP, ITEM_FLY_ID.Companion},
            {BuffTypeID.COMPANION_ADD_SCORE, ITEM_FLY_ID.Companion}
        };

        private void Awake()
        {
            // Hides the heart and every star animator so nothing shows until a play method
            // activates it.
            Reset();
            foreach (var ani in flyStarAnimators)
            {
                ani.gameObject.SetActive(false);
            }
        }

        protected override void Start()
        {
            ForIPhoneX();
        }

        private void ForIPhoneX()
        {
            // Integer division truncates the ratio: 2436/1125 gives 2 and moves the bars, while
            // 1920/1080 gives 1 and leaves them.
            if (Screen.height / Screen.width >= 2)
            {
                var bottomBarPos = bottomBar.transform.localPosition;
                bottomBar.transform.localPosition = new Vector3(bottomBarPos.x, bottomBarPos.y + bottom_Y_Offset, bottomBarPos.z);
                var topBarPos = topBar.transform.localPosition;
                topBar.transform.localPosition = new Vector3(topBarPos.x, topBarPos.y + top_Y_Offset, topBarPos.z);
            }
        }

        public void Reset()
        {
            heartSprite.gameObject.SetActive(false);
        }

        public void FlyBarnner()
        {
            // Forces a single pass from the start at normal speed, so a repeat call replays the
            // banner from the beginning rather than resuming.
            wonFlyBar["WonBarFlyBarnner"].wrapMode = WrapMode.Once;
            wonFlyBar["WonBarFlyBarnner"].speed = 1.0f;
            wonFlyBar["WonBarFlyBarnner"].time = 0.0f;
            wonFlyBar.Play("WonBarFlyBarnner", PlayMode.StopAll);
        }

        public void PlayStageStarFlyAni(int starNum)
        {
            StartCoroutine(DoPlayStageStarFlyAni(starNum));
        }

        private IEnumerator DoPlayStageStarFlyAni(int starNum)
        {
            // Stars are numbered from 1: starNum 3 uses flyStarAnimators[2].
            int starIndex = starNum - 1;
            var ani = flyStarAnimators[starIndex];
            ani.gameObject.SetActive(true);
            // Lets the newly activated object run a frame before the trigger is set; ResetTrigger
            // clears any still-pending Fly from an earlier call so it fires only once.
            yield return new WaitForEndOfFrame();
            ani.ResetTrigger("Fly");
            ani.SetTrigger("Fly");
            // The star object is hidden after a fixed 2.5 seconds regardless of the clip's length.
            yield return new WaitForSeconds(2.5f);
            ani.gameObject.SetActive(false);
        }

        #region app heart
        public void PlayAppHeartFlyAni()
        {
            heartSprite.gameObject.SetActive(true);
            // Reparenting keeps the heart's world position, so its localPosition read next is
            // already in aniPanel space, matching the end point.
            heartSprite.transform.SetParent(aniPanel.transform);

            var start = GetStartPostion(heartSprite);
            var end = GetEndPosition(startBtn);

            Animation ani = heartSprite.GetComponent<Animation>();
            ani["AppHeartFly"].speed = 1.0f;
            ani["AppHeartFly"].time = 0.0f;
            ani.Play("AppHeartFly", PlayMode.StopAll);

            // The Animation clip and the position coroutine run together: the clip drives the
            // heart's look while AnimateHeartFly moves it.
            StartCoroutine(AnimateHeartFly(start, end, Equations.CubicEaseOut));
        }

        private Transform GetStartParent(GameObject startObj)
        {
            return startObj.transform.parent;
        }

        private Vector3 GetStartPostion(GameObject startObj)
        {
            var pos = startObj.transform.localPosition;
            return pos;
        }

        /// <summary>
        /// Briefly parents endObj to aniPanel, keeping its world position, to read where it sits in
        /// aniPanel space, then restores the old parent so the target itself does not move.
        /// </summary>
        private Vector3 GetEndPosition(GameObject endObj)
        {
            var parentTemp = endObj.transform.parent;
            endObj.transform.SetParent(aniPanel.transform);
            var pos = endObj.transform.localPosition;
            endObj.transform.SetParent(parentTemp);
            return pos;
        }

        /// <summary>
        /// Each step places the heart at the start plus an eased share of the total offset for
        /// elapsed time t out of heartFlyTime, for example a distanceX of 300 spread from 0 toward
        /// 300 as t rises.
        /// </summary>
        private IEnumerator AnimateHeartFly(Vector3 starPos, Vector3 endPos, EquationDelegate equation, float delay = 0)
        {
            var distanceX = endPos.x - starPos.x;
            var distanceY = endPos.y - starPos.y;
            var pos = Vector3.zero;

            yield return new WaitForSeconds(delay);

            var t = 0f;
            while (t < heartFlyTime)
            {
                pos.x = 0;
                pos.y = 0;
                pos.x = starPos.x + equation(t, heartFlyTime, 0, distanceX);
                pos.y = starPos.y + equation(t, heartFlyTime, 0, distanceY);
                heartSprite.transform.localPosition = pos;

                // Time advances by frame delta while the loop waits for the next fixed update
                // between steps.
                t += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }

            // Holds the heart at its final spot for half a second, then hides it and restores its
            // original parent and position for the next flight.
            yield return new WaitForSeconds(0.5f);

            heartSprite.SetActive(false);
            heartSprite.transform.SetParent(originHeartParent);
            heartSprite.transform.localPosition = originHeartPos;
        }
        #endregion

        #region stage skill animation
        public void PlaySkillAnimation(string animationName)
        {
            StartCoroutine(DelayPlaySkillAnimation(animationName));
        }

        private IEnumerator DelayPlaySkillAnimation(string animationName)
        {
            GAFMovieClip mc = null;
            float delayCloseTime = 0;
            // The animation name picks the movie clip and how long it plays before being stopped.
            switch (animationName)
            {
                case "change_all_color":
                    mc = changeAllColor;
                    delayCloseTime = 3.0f;
                    break;
            }
            mc.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            // Waits a frame after activation before starting from frame 1; gotoAndStop(1)
            // afterwards rewinds the clip so the next play starts clean.
            mc.gotoAndPlay(1);
            yield return new WaitForSeconds(delayCloseTime);
            mc.gotoAndStop(1);
            mc.gameObject.SetActive(false);
        }
        #endregion

        private void OnDestroy()
        {
            // Passes this object to ResourcesReloadManager.RemoveAllGafMovies when it is
            // destroyed.
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);
        }


        #region companion skill head animation
        public void SetAvatarHead(string avatarID)
        {
            // The avatar ID is appended to the path prefix, so "7" loads
            // "Materials/companion_skill_7".
            string path = AVATAR_COMPANION_HEAD_PATH + avatarID;
            Sprite sprite = calmefen.ResourcesEx.LoadResourcesOrLocal(path, typeof(Sprite)) as Sprite;
            for (int i = 0; i < companionAvatarHead.Length; i++)
            {
                companionAvatarHead[i].sprite2D = sprite;
            }
        }

        public void PlayCompanionSkillHead()
        {
            StartCoroutine(PlayHeadFly());
        }

        private IEnumerator PlayHeadFly()
        {
            companionAvatarAnimator.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            // Same parameter name as STATE: the head flies out, stays for companionHeadShowTime,
            // flies in, and is hidden one second later.
            companionAvatarAnimator.SetInteger("state", (int)CompanionSkillHeadState.FlyOut);
            yield return new WaitForSeconds(companionHeadShowTime);
            companionAvatarAnimator.SetInteger("state", (int)CompanionSkillHeadState.FlyIn);
            yield return new WaitForSeconds(1.0f);
            companionAvatarAnimator.gameObject.SetActive(false);
        }

        #endregion


        #region item and objective fly animation

        public void PlayRoundObjectiveAndItems(IList<ObjectiveProgress> progress, List<string> itemNames, List<int> itemIDs, ILevel level, IBuffDic buffDic, List<int> serialIds, List<string> serialItemNames)
        {
            // These fields are read later by the flight coroutines, so a second call before the
            // first sequence finishes replaces the lists those flights use.
            this.buffDic = buffDic;
            this.itemIDs = itemIDs;
            itemIcons = itemNames;
            itemIds_serialVic = serialIds;
            itemIcons_serialVic = serialItemNames;
            // Destroys icons from any earlier round and resets the animators to 0 before new icons
            // are built, so each round starts from empty slots.
            ClearObjectiveAndItem();
            itemsAnimator.SetInteger(STATE, 0);
            itemsAnimator_SerialVic.SetInteger(STATE, 0);
            objectiveAnimator.SetInteger(STATE, 0);

            InitItems(itemNames);
            InitItems_SerialVic(serialItemNames);
            InitObjectives(progress);

            // On boss levels the objective animator gets state 5 instead of the objective count;
            // otherwise the count, such as 3 for three objectives, is the state.
            var objectiveState = level.hasBoss ? 5 : progress.Count;
            StartCoroutine(DelayPlayRoundObjectiveAndItems(objectiveState, itemNames.Count, serialItemNames.Count));

        }

        private void ClearObjectiveAndItem()
        {
            ClearGroup(itemsOne);
            ClearGroup(itemsTwo);
            ClearGroup(itemsThree);
            ClearGroup(itemsFour);
            ClearGroup(objectivesOne);
            ClearGroup(objectivesTwo);
            ClearGroup(objectivesThree);
            ClearGroup(objectivesFour);

            // victory
            ClearGroup(itemsOne_victory);
            ClearGroup(itemsTwo_victory);
            ClearGroup(itemsThree_victory);
            ClearGroup(itemsFour_victory);
        }

        private void ClearGroup(GameObject[] group)
        {
            for (int i = 0; i < group.Length; i++)
            {
                NGUITools.DestroyChildren(group[i].transform);
            }
        }

        /// <summary>
        /// Runs the round on a timeline: show animators and set their states, wait, launch flights,
        /// then after flyItemTime plus 0.8 seconds reset states to 0 and hide all three animators.
        /// </summary>
        private IEnumerator DelayPlayRoundObjectiveAndItems(int objectiveState, int itemsState, int serialItemsState)
        {
            yield return new WaitForSeconds(delayPlayTime);
            itemsAnimator.gameObject.SetActive(true);
            objectiveAnimator.gameObject.SetActive(true);
            // The serial-victory animator is shown and driven only when there are serial items,
            // but is hidden at the end in every case.
            if (serialItemsState > 0)
                itemsAnimator_SerialVic.gameObject.SetActive(true);
            itemsAnimator.SetInteger(STATE, itemsState);
            if (serialItemsState > 0)
                itemsAnimator_SerialVic.SetInteger(STATE, serialItemsState);
            objectiveAnimator.SetInteger(STATE, objectiveState);
            yield return new WaitForSeconds(delayFlyItemTime);
            // Started rather than awaited, so the final wait counts from the first launch, not
            // from when all flights end.
            StartCoroutine(PlayItemsFlyAnimation());
            yield return new WaitForSeconds(flyItemTime + 0.8f);
            itemsAnimator.SetInteger(STATE, 0);
            if (serialItemsState > 0)
                itemsAnimator_SerialVic.SetInteger(STATE, 0);
            objectiveAnimator.SetInteger(STATE, 0);
            objectiveAnimator.gameObject.SetActive(false);
            itemsAnimator.gameObject.SetActive(false);
            itemsAnimator_SerialVic.gameObject.SetActive(false);
        }

        private IEnumerator PlayItemsFlyAnimation()
        {
            // The group is chosen again by the same count InitItems used, so child 0 of each slot
            // is the icon InitItems added there.
            var itemGroup = GetTargetGroup(itemIcons);
            if (itemGroup == null)
                yield break;

            for (int i = 0; i < itemGroup.Length; i++)
            {
                // Launches are staggered by flyIntervalTime; each flight runs in its own
                // coroutine, so several can be in the air at once.
                yield return new WaitForSeconds(flyIntervalTime);
                var itemParent = itemGroup[i];
                StartCoroutine(PlayItemsFlyAnimation(itemParent.transform.GetChild(0), itemIDs[i]));
            }

            var itemGroup_serialVic = GetTargetGroup_SerialVic(itemIcons_serialVic);
            // Serial-victory items launch only after every regular item has been launched, and not
            // at all when the regular count matched no group.
            if (itemGroup_serialVic == null)
                yield break;


            for (int i = 0; i < itemGroup_serialVic.Length; i++)
            {
                yield return new WaitForSeconds(flyIntervalTime);
                var itemParent = itemGroup_serialVic[i];
                StartCoroutine(PlayItemsFlyAnimation(itemParent.transform.GetChild(0), itemIds_serialVic[i]));
            }
        }

        private IEnumerator PlayItemsFlyAnimation(Transform item, int buffID)
        {
            // Looks up the buff by ID to get its type, which decides the fly target.
            var type = (BuffTypeID)buffDic.getBuffById(buffID).buff_type;

            // skip buffs not exists in map
            if (!item_target_map.ContainsKey(type))
            {
                Destroy(item.gameObject);
                yield break;
            }

            // Reparented to aniPanel before its position is read, so start and end share aniPanel
            // space.
            item.SetParent(aniPanel.transform);
            var start = GetStartPostion(item.gameObject);
            var item_fly_id = (int)item_target_map[type];

            // find targets
            var targetParent = itemFlyTargets[item_fly_id];
            var end = GetEndPosition(targetParent);

            // Waits for the whole flight, including the icon's destruction, before onFlyItemDone
            // reports this buff.
            yield return StartCoroutine(AnimateItemFly(item, start, end, Equations.QuadEaseIn));

            onFlyItemDone(buffID);
        }

        private IEnumerator AnimateItemFly(Transform item, Vector3 starPos, Vector3 endPos, EquationDelegate equation, float delay = 0)
        {
            var distanceX = endPos.x - starPos.x;
            var distanceY = endPos.y - starPos.y;
            var pos = Vector3.zero;

            yield return new WaitForSeconds(delay);

            var t = 0f;
            // Same eased stepping as AnimateHeartFly, but over flyItemTime; after a 0.3 second
            // hold the icon is destroyed instead of restored.
            while (t < flyItemTime)
            {
                pos.x = 0;
                pos.y = 0;
                pos.x = starPos.x + equation(t, flyItemTime, 0, distanceX);
                pos.y = starPos.y + equation(t, flyItemTime, 0, distanceY);
                item.localPosition = pos;

                t += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForSeconds(0.3f);

            Destroy(item.gameObject);
        }

        /// <summary>
        /// Compares the count with each group's length in turn; a later match overwrites an earlier
        /// one, and null is returned when no length matches, e.g., 5 items with groups of 1 to 4.
        /// </summary>
        private GameObject[] GetTargetGroup(List<string> itemNames)
        {
            GameObject[] itemGroup = null;
            var itemsNumber = itemNames.Count;
            if (itemsNumber == itemsOne.Length)
            {
                itemGroup = itemsOne;
            }
            if (itemsNumber == itemsTwo.Length)
            {
                itemGroup = itemsTwo;
            }
            if (itemsNumber == itemsThree.Length)
            {
                itemGroup = itemsThree;
            }
            if (itemsNumber == itemsFour.Length)
            {
                itemGroup = itemsFour;
            }
            return itemGroup;
        }

        /// <summary>
        /// 获得特殊胜利时刷奖励的物体
        /// </summary>
        private GameObject[] GetTargetGroup_SerialVic(List<string> itemNames)
        {
            GameObject[] itemGroup = null;
            var itemsNumber = itemNames.Count;
            if (itemsNumber == itemsOne_victory.Length)
            {
                itemGroup = itemsOne_victory;
            }
            if (itemsNumber == itemsTwo_victory.Length)
            {
                itemGroup = itemsTwo_victory;
            }
            if (itemsNumber == itemsThree_victory.Length)
            {
                itemGroup = itemsThree_victory;
            }
            if (itemsNumber == itemsFour_victory.Length)
            {
                itemGroup = itemsFour_victory;
            }
            return itemGroup;
        }

        private void InitItems(List<string> itemNames)
        {
            // A null group means the count fits no slot layout, so no icons are created and no
            // flights follow for this list.
            GameObject[] itemGroup = GetTargetGroup(itemNames);
            if (itemGroup == null)
                return;
            for (int i = 0; i < itemNames.Count; i++)
            {
                // Slot i holds icon i, matching the order of itemIDs used when the items fly.
                GameObject itemParent = itemGroup[i];
                string iconName = itemNames[i];
                var item = NGUITools.AddChild(itemParent, itemIconPrefab);
                var view = item.GetComponent<UISprite>();
                view.spriteName = iconName;
            }
        }

        private void InitItems_SerialVic(List<string> itemNames)
        {
            GameObject[] itemGroup = GetTargetGroup_SerialVic(itemNames);
            if (itemGroup == null)
                return;
            for (int i = 0; i < itemNames.Count; i++)
            {
                GameObject itemParent = itemGroup[i];
                string iconName = itemNames[i];
                var item = NGUITools.AddChild(itemParent, itemIconPrefab);
                var view = item.GetComponent<UISprite>();
                view.spriteName = iconName;
            }
        }

        private void InitObjectives(IList<ObjectiveProgress> progress)
        {
            GameObject[] objectiveGroup = null;
            var progressNumber = progress.Count;
            // Same length-matching rule as GetTargetGroup, with later matches taking precedence.
            if (progressNumber == objectivesOne.Length)
                objectiveGroup = objectivesOne;
            if (progressNumber == objectivesTwo.Length)
                objectiveGroup = objectivesTwo;
            if (progressNumber == objectivesThree.Length)
                objectiveGroup = objectivesThree;
            if (progressNumber == objectivesFour.Length)
                objectiveGroup = objectivesFour;
            if (objectiveGroup == null)
                return;

            var index = 0;
            foreach (var item in progress)
            {
                var objectiveParent = objectiveGroup[index];
                // Clears the slot again before adding the new objective icon.
                NGUITools.DestroyChildren(objectiveParent.transform);

                var objective = NGUITools.AddChild(objectiveParent, objectiveIconPrefab);
                var objectiveViewStage = objective.GetComponent<ObjectiveViewStage>();

                objectiveViewStage.SetSprites(item.objectives);

                // The value shown is what remains: target 30 with 12 collected shows 18. Boss
                // objectives always pass true as the third argument; others pass their own
                // isHideLabel.
                if (item.isBossObjective)
                    objectiveViewStage.SetValue(item.target - item.collected, false, true);
                else
                    objectiveViewStage.SetValue(item.target - item.collected, false, item.isHideLabel);

                // The checkmark starts hidden for every objective in the round.
                objectiveViewStage.SetCheckmarkVisible(false);

                index++;
            }
        }
        #endregion
    }  
}
