/*
 * Runs the my-page screen. On show it reads the user's saved page data (current background,
 * selected items, stored avatar list) and decides which avatars appear, and with which animation,
 * items, recipe and reward. It then passes all of this to the view. SetAvatars starts from the
 * avatar weights of the background and raises percents through GetRecipeAndItems and
 * AddItemPercent. It rolls each percent, filters the result by the lean types that onSave
 * computed, and hands the list to SetAnimation. The chosen list is kept with SetLastShowAvatars
 * and replayed on later shows until onSave or a pending tip clears it. WireUp subscribes the view
 * and signal handlers and TearDown removes the same set.
 */
using Pitaya;
using Pitaya.Services;
using calmefen;
using Spine.Unity;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class MypageMediater : ManagedMediator<IMypageView>
    {
        /// <summary>
        /// Reward ID that SetAnimation writes for each avatar it places while no avatar list is
        /// stored; OnClickAvatarReward pays it and sets it back to 0.
        /// </summary>
        const int Normal_Avatar_Reward_ID = 5;
        
        
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public SaveUserSignal saveuser { get; set; }

        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }

        [Inject]
        public IMP_bgDic mp_bgDic { get; set; }

        [Inject]
        public IMP_ItemWeightDic itemWeightDic { get; set; }

        [Inject]
        public IMP_AvatarWeightDic avatarWeightDic { get; set; }

        [Inject]
        public IMP_Position_ForbiddenDic posForbidDic { get; set; }

        [Inject]
        public IMP_RecipeWeightDic reciepDic { get; set; }

        [Inject]
        public ICharacterInfoList avatarDic { get; set; }

        [Inject]
        public IAvatarItemDic avatarItemDic { get; set; }

        [Inject]
        public IAvatarAnimationList avatarAnimationList { get; set; }

        [Inject]
        public ResumeMypageDragSignal resumeDrag { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public IRewardDic rewardDic { get; set; }

        [Inject]
        public IRewardHelper rewardHelper { get; set; }

        [Inject]
        public UpdateAppUISignal updateUI { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public Pitaya.Services.IPitayaService pitayaService { get; set; }

        [Inject]
        public Pitaya.Services.IPitayaService pitaya { get; set; }

        /// <summary>
        /// Every handler added here is removed in TearDown, one for one; a new event needs both
        /// lines, or the handler stays bound after teardown.
        /// </summary>
        protected override void WireUp()
        {
            resumeDrag.AddListener(OnResumeDrag);
            view.onBack += onBack;
            view.onSave += onSave;
            view.onRecipe += onRecipe;
            view.onShare += onShare;
            view.onTantou += onTantou;
            view.onChangeBg += onChangeBg;
            view.onResetData += onResetData;
            view.onClickRecipeAnimation += OnClickRecipeAnimation;
            view.onClickAvatarReward += OnClickAvatarReward;
            view.onGacha += OnGacha;
            view.onTestAnimation += OnTestAnimation;
        }

        protected override void TearDown()
        {
            resumeDrag.RemoveListener(OnResumeDrag);
            view.onBack -= onBack;
            view.onSave -= onSave;
            view.onRecipe -= onRecipe;
            view.onShare -= onShare;
            view.onTantou -= onTantou;
            view.onChangeBg -= onChangeBg;
            view.onClickRecipeAnimation -= OnClickRecipeAnimation;
            view.onClickAvatarReward -= OnClickAvatarReward;
            view.onResetData -= onResetData;
            view.onGacha -= OnGacha;
            view.onTestAnimation -= OnTestAnimation;
        }

        protected override void OnShow()
        {
            // Returns early when the view is already Visible or in Background, so going back to a
            // page that is already built does not roll avatars again or replay the appearance
            // sound.
            if (_viewState == UIFlow.ViewState.Background || _viewState == UIFlow.ViewState.Visible) return;
            audioService.Play(AudioId.MenuAppearance, true);
            // The unfiltered item list of the background is kept for the selection check below;
            // the view receives it after it passes through GetAvatarGotItems.
            List<int> itemsOfBg = user.myPageData.GetItemsOfbg(user.myPageData.currentBGID);
            view.allItemsOfBg = this.avatarItemDic.GetAvatarGotItems(itemsOfBg);

            view.currentBgID = user.myPageData.currentBGID;
            view.SetBg(view.currentBgID.ToString());

            // This runs before selectItems is handed to the view and before SetAvatars reads the
            // items of each avatar through GetAvatatItems.
            user.myPageData.UpdateAvatarItemMapOfBg(this.avatarItemDic);
            view.selectItems = user.myPageData.selectItems;
            //判断能要显示的物件，不显示的要退出列表
            for (int i = 0; i < view.selectItems.Count; i++)
            {
                int selectedItemID = view.selectItems[i];
                // Drops a selected ID that is not among the items of the background, then steps i
                // back so the element that slid into slot i is still checked; for example, [3,7,9]
                // with 7 missing becomes [3,9], and 9 is checked next.
                if (!itemsOfBg.Contains(selectedItemID))
                {
                    view.selectItems.Remove(selectedItemID);
                    i--;
                }
            }
            List<KeyValuePair<int, string>> tbgThums = this.user.myPageData.GetBgThums(mp_bgDic);
            view.bgThums = tbgThums;
            view.item_upper_limit = 5;
            view.newBg = this.user.myPageData.newBg;
            view.newItem = this.user.myPageData.newItem;
            // There are three cases. A pending tip clears the stored avatar list before SetAvatars
            // rolls new avatars. A stored non-empty list is replayed by SetAvatars. Otherwise no
            // avatars are shown and only the selected items are laid out.
            if (user.myPageData.IsTiggerTip())
            {
                this.user.myPageData.SetLastShowAvatars(null);
                view.last_avatar_pos_map.Clear();
                view.isShowAvatar = true;
                view.ClearItems();
                view.ClearTantouAvatar();
                SetAvatars(user.myPageData.currentBGID);
            }
            else if (this.user.myPageData.GetLastShowAvatars().Count > 0)
            {
                view.isShowAvatar = true;
                view.ClearItems();
                view.ClearTantouAvatar();
                SetAvatars(user.myPageData.currentBGID);
            }
            else
            {
                view.isShowAvatar = false;
                view.ArrangeItems(view.selectItems);
            }
            // onResetData runs only after IsTiggerTip has been read above, so the tip data is
            // reset after this show has used it.
            base.OnShow();
            onResetData();
            view.Refresh();
        }

        protected override void OnHide()
        {
            base.OnHide();
            user.myPageData.ClearNewTip();
        }

        /// <summary>
        /// Builds a list of avatar types, not avatar IDs. First, for each selected item it adds the
        /// types of the item's avatar_1 and avatar_2. Then it adds each background avatar's type
        /// that is not yet present on a coin flip: Random.Range(0,100) yields 0–99, and 50–99 pass.
        /// Type 0 is skipped, no type appears twice, and a null list skips the first pass. onSave
        /// stores the result as leanAvatarIDs.
        /// </summary>
        List<int> GetLeanAvatarID(List<int> items)
        {
            List<IMP_AvatarWeight> lAvatarsOfBg = avatarWeightDic.GetAvatarsOfBg(user.myPageData.currentBGID);
            List<int> r_leanAvatarIDs = new List<int>();
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    int itemID = items[i];
                    int avatarID1 = itemWeightDic.GetItemWeight(itemID).avatar_1;
                    int avatarID2 = itemWeightDic.GetItemWeight(itemID).avatar_2;
                    int type1 = user.avatarData.GetAvatarType(avatarID1);
                    int type2 = user.avatarData.GetAvatarType(avatarID2);
                    if (type1 != 0 && !r_leanAvatarIDs.Contains(type1))
                    {
                        r_leanAvatarIDs.Add(type1);
                    }
                    if (type2 != 0 && !r_leanAvatarIDs.Contains(type2))
                    {
                        r_leanAvatarIDs.Add(type2);
                    }
                }
            }

            for (int j = 0; j < lAvatarsOfBg.Count; j++)
            {
                IMP_AvatarWeight lAvatar = lAvatarsOfBg[j];
                int avatarType = user.avatarData.GetAvatarType(lAvatar.avatar_id);//拿到角色的TYPE，例如：浴衣浅黄发夏美，读表为1133001，则type为11
                if (avatarType != 0 && !r_leanAvatarIDs.Contains(avatarType) && UnityEngine.Random.Range(0, 100) >= 50)
                {
                    r_leanAvatarIDs.Add(avatarType);
                }
            }

            return r_leanAvatarIDs;
        }

        /// <summary>
        /// Collects, through AddToExcludeItems, every item list chosen by GetRecipeAndItems; it is
        /// never emptied in this class.
        /// </summary>
        List<int> excludeItems = new List<int>();

        /// <summary>
        /// Decides which avatars appear on bg_id and with what. Percents start from the avatar
        /// weights of the background. If items are selected, they are raised by recipe_weight or by
        /// item weights. A fresh roll or the stored list then picks the avatars, and SetAnimation
        /// places them.
        /// </summary>
        void SetAvatars(int bg_id)
        {
            List<int> items = user.myPageData.selectItems;

            Dictionary<int, int> avatar_percent_map = new Dictionary<int, int>();//角色ID和出现百分比的映射
            Dictionary<int, List<int>> avatar_items_map = new Dictionary<int, List<int>>();//角色ID和要显示的item列表的映射
            Dictionary<int, IMP_RecipeWeight> avatar_recipe_map = new Dictionary<int, IMP_RecipeWeight>();//角色ID和食谱的映射

            List<IMP_AvatarWeight> lAvatarsOfBg = avatarWeightDic.GetAvatarsOfBg(bg_id);

            // Sorting by appear_weight in descending order puts the most likely avatar at index 0.
            // That index is read without a check, so the background needs at least one avatar
            // weight.
            lAvatarsOfBg.Sort((IMP_AvatarWeight a, IMP_AvatarWeight b) =>
            {
                return b.appear_weight.CompareTo(a.appear_weight);
            });

            IMP_AvatarWeight normal_avatar = lAvatarsOfBg[0];
            // At 100 this avatar passes the roll below every time, since the roll never exceeds
            // 99; it is removed from the list so the loops below cover only the rest.
            avatar_percent_map[normal_avatar.avatar_id] = 100;
            KeyValuePair<List<int>, IMP_RecipeWeight> itemsAndRecipe = GetRecipeAndItems(normal_avatar.avatar_id);
            avatar_items_map[normal_avatar.avatar_id] = itemsAndRecipe.Key;
            avatar_recipe_map[normal_avatar.avatar_id] = itemsAndRecipe.Value;
            lAvatarsOfBg.RemoveAt(0);

            for (int i = 0; i < lAvatarsOfBg.Count; i++)
            {
                // Only IDs placed in this map can later be raised or lowered by AddItemPercent.
                avatar_percent_map[lAvatarsOfBg[i].avatar_id] = lAvatarsOfBg[i].init_percent;
            }

            // With no selected items, no percent is adjusted, so the remaining avatars are rolled
            // at their plain init_percent.
            if (items.Count == 0)
            {
                for (int i = 0; i < lAvatarsOfBg.Count; i++)//获取菜谱ID和食材物件
                {
                    int avatarid = lAvatarsOfBg[i].avatar_id;
                    KeyValuePair<List<int>, IMP_RecipeWeight> itemsAndRecipe2 = GetRecipeAndItems(avatarid);
                    avatar_recipe_map[avatarid] = itemsAndRecipe2.Value;
                    avatar_items_map[avatarid] = itemsAndRecipe2.Key;
                }
            }
            else
            {
                for (int i = 0; i < lAvatarsOfBg.Count; i++)
                {
                    int avatar_id = lAvatarsOfBg[i].avatar_id;
                    KeyValuePair<List<int>, IMP_RecipeWeight> itemsAndRecipe3 = GetRecipeAndItems(avatar_id);
                    // When the avatar's own items match a recipe, its percent grows by
                    // recipe_weight; for example, init 30 plus weight 50 gives 80, capped at 100.
                    if (itemsAndRecipe3.Value != null)
                    {
                        avatar_recipe_map[avatar_id] = itemsAndRecipe3.Value;
                        avatar_items_map[avatar_id] = itemsAndRecipe3.Key;
                        int recipe_percent = itemsAndRecipe3.Value.recipe_weight;
                        AddItemPercent(avatar_id, recipe_percent, avatar_percent_map);//增加item影响的角色出现百分比
                    }
                    else
                    {
                        // Without a recipe, each item the avatar holds shifts the percents of the
                        // item's avatar_1 and avatar_2, which may be other avatars, by
                        // avatar_weight_1 and avatar_weight_2.
                        avatar_recipe_map[avatar_id] = itemsAndRecipe3.Value;
                        avatar_items_map[avatar_id] = itemsAndRecipe3.Key;
                        List<int> iTems = user.myPageData.GetAvatatItems(avatar_id);
                        if (iTems == null || iTems.Count == 0)
                        {
                            // An avatar with no items leaves every percent unchanged.
                            continue;
                        }
                        int affect_avatar1 = 0;
                        int affect_avatar2 = 0;
                        int affect_weight_1 = 0;
                        int affect_weight_2 = 0;
                        int itemID = 0;
                        for (int j = 0; j < iTems.Count; j++)
                        {
                            itemID = iTems[j];
                            affect_avatar1 = itemWeightDic.GetItemWeight(itemID).avatar_1;
                            affect_avatar2 = itemWeightDic.GetItemWeight(itemID).avatar_2;
                            affect_weight_1 = itemWeightDic.GetItemWeight(itemID).avatar_weight_1;
                            affect_weight_2 = itemWeightDic.GetItemWeight(itemID).avatar_weight_2;
                            AddItemPercent(affect_avatar1, affect_weight_1, avatar_percent_map);//增加item影响的角色出现百分比
                            AddItemPercent(affect_avatar2, affect_weight_2, avatar_percent_map);//增加item影响的角色出现百分比
                        }
                    }
                }
            }

            List<int> showAvatarIDs = new List<int>();
            // With no stored list, each avatar in the map is rolled in the map's enumeration order
            // and kept when Random.Range(0,100), which gives 0–99, is at most its percent; so 100
            // always passes, and 0 still passes on a roll of 0.
            if (user.myPageData.GetLastShowAvatars().Count == 0)
            {
                List<int> lastShowAvatars = new List<int>();
                IEnumerator<int> iterator = avatar_percent_map.Keys.GetEnumerator();
                int avatar_id;
                int percent_base100;
                while (iterator.MoveNext())
                {
                    avatar_id = iterator.Current;
                    percent_base100 = avatar_percent_map[avatar_id];
                    if (UnityEngine.Random.Range(0, 100) <= percent_base100)
                    {
                        lastShowAvatars.Add(avatar_id);
                    }
                }
                // With no lean types saved, every rolled avatar is shown. Otherwise only rolled
                // avatars whose type is in leanAvatarIDs remain, and that filtered list is the one
                // stored.
                if (user.myPageData.leanAvatarIDs.Count == 0)
                {
                    // SetAnimation must run before the list is stored, because it assigns
                    // Normal_Avatar_Reward_ID only while the stored list is still empty.
                    SetAnimation(lastShowAvatars, avatar_recipe_map, avatar_items_map, bg_id);
                    user.myPageData.SetLastShowAvatars(lastShowAvatars);
                }
                else
                {
                    List<int> lAvatarTypes = user.myPageData.leanAvatarIDs;
                    int avatarType;
                    for (int k = 0; k < lastShowAvatars.Count; k++)
                    {
                        avatar_id = lastShowAvatars[k];
                        avatarType = user.avatarData.GetAvatarType(avatar_id);
                        if (lAvatarTypes.Contains(avatarType))
                        {
                            showAvatarIDs.Add(avatar_id);
                        }
                    }
                    SetAnimation(showAvatarIDs, avatar_recipe_map, avatar_items_map, bg_id);
                    user.myPageData.SetLastShowAvatars(showAvatarIDs);
                }
            }
            else
            {
                // The stored list is replayed without a roll, and SetAnimation sees a non-empty
                // list, so rewards are not assigned again. Items for avatars without a recipe were
                // still picked again at random by GetRecipeAndItems above.
                showAvatarIDs.AddRange(user.myPageData.GetLastShowAvatars());
                SetAnimation(showAvatarIDs, avatar_recipe_map, avatar_items_map, bg_id);
            }
        }

        void AddToExcludeItems(List<int> items)
        {
            excludeItems.AddRange(items);
        }

        /// <summary>
        /// Every ID in showAvatarIDs must be a key of both maps, or the dictionary indexers throw
        /// KeyNotFoundException.
        /// </summary>
        void SetAnimation(List<int> showAvatarIDs, Dictionary<int, IMP_RecipeWeight> avatar_recipe_map, Dictionary<int, List<int>> avatar_items_map, int bg_id)
        {
            List<IMP_AvatarWeight> lAvatarsOfBg = avatarWeightDic.GetAvatarsOfBg(bg_id);
            // When as many avatars are shown as the background has weights for, the single stack
            // animation of the background, with its floor positions, replaces the per-avatar
            // animations.
            if (showAvatarIDs.Count == lAvatarsOfBg.Count)//特殊动作：所有avatar动作
            {
                int stackAni = mp_bgDic.GetBgByID(bg_id).stack_ani_id;
                IAvatarAnimation aniConfig = avatarAnimationList.GetAnimationByID(stackAni);
                IMP_Position_Forbidden forbid = posForbidDic.GetForbiddenPosition(stackAni, bg_id);
                List<int> onFloorIndex = forbid.GetForbiddenPos();//随机在地面的那几个位置出现人物
                view.SetSpecialAnimation(aniConfig, onFloorIndex);
            }
            else//正常动作
            {
                List<int> lItemIDs = null;
                IAvatarAnimation ani = null;
                for (int i = 0; i < showAvatarIDs.Count; i++)
                {
                    int avatarID = showAvatarIDs[i];

                    IMP_RecipeWeight recipe = null;

                    recipe = avatar_recipe_map[avatarID];
                    IMP_Position_Forbidden forbid = null;
                    int recipeID = 0;

                    // The animation is chosen in this order: the recipe's animation, else the
                    // animation of the first item, else the avatar's init_animation when it has no
                    // items.
                    if (recipe != null)
                    {
                        ani = avatarAnimationList.GetAnimationByID(recipe.aninamtion_id);
                        // The space value 2 is set only for recipe animations.
                        ani.space = 2;
                        lItemIDs = avatar_items_map[avatarID];
                        forbid = posForbidDic.GetForbiddenPosition(recipe.aninamtion_id, user.myPageData.currentBGID);
                        // A recipe ID goes to the view only until OnClickRecipeAnimation sets the
                        // recipe reward state; after that, 0 is passed.
                        if (!user.myPageData.GetRecipeRewardState())
                        {
                            recipeID = recipe.recipe_id;
                        }
                        else
                        {
                            recipeID = 0;
                        }
                    }
                    else
                    {
                        recipeID = 0;
                        lItemIDs = avatar_items_map[avatarID];
                        if (lItemIDs.Count > 0)
                        {
                            IMP_ItemWeight iWeight = itemWeightDic.GetItemWeight(lItemIDs[0]);
                            ani = avatarAnimationList.GetAnimationByID(iWeight.animation_id);
                            forbid = posForbidDic.GetForbiddenPosition(iWeight.animation_id, user.myPageData.currentBGID);
                        }
                        else
                        {
                            IMP_AvatarWeight avatarWeight = avatarWeightDic.GetAvatarWeightByID(avatarID);
                            ani = avatarAnimationList.GetAnimationByID(avatarWeight.init_animation);
                            forbid = posForbidDic.GetForbiddenPosition(avatarWeight.init_animation, user.myPageData.currentBGID);
                        }
                    }
                    //食谱奖励
                    if (user.myPageData.GetLastShowAvatars().Count == 0)//第一次进入才需要考虑，每次进入时判断显示的角色是否包含之前过提示的角色（此角色ID下有食谱ID）
                    {
                        // During a fresh placement, each shown avatar gets
                        // Normal_Avatar_Reward_ID, which overwrites any reward ID still stored for
                        // it.
                        user.myPageData.SetRewardID(avatarID, Normal_Avatar_Reward_ID);
                    }
                    int rewardID = user.myPageData.GetRewardID(avatarID);

                    // A null forbid passes a null position list to the view.
                    view.SetAvatarAnimation(avatarID, lItemIDs, ani, forbid == null ? null : forbid.GetForbiddenPos(), recipeID, rewardID);
                }
            }
        }

        /// <summary>
        /// Step counter for OnTestAnimation; it persists between calls and wraps at
        /// TestAnimationThreshHold_2.
        /// </summary>
        int testAnimationIndex = 0;
        int TestAnimationThreshHold_1 = 4;
        int TestAnimationThreshHold_2;

        /// <summary>
        /// Each call shows one animation set and advances testAnimationIndex. Indices 0–3 apply one
        /// list to every avatar: offset index+1 selects item animation 1, 2 or 3, or the init
        /// animation, and the recipe list is skipped. Higher indices rotate: with offset = index −
        /// 4, list i supplies the animation of avatar (offset+i) mod count. Each background avatar
        /// needs a recipe and at least three items, because these are read without checks.
        /// </summary>
        void OnTestAnimation()
        {
            List<IMP_AvatarWeight> lAvatarsOfBg = avatarWeightDic.GetAvatarsOfBg(user.myPageData.currentBGID);

            // With 6 background avatars this is 10, so the index runs from 0 to 9 before it wraps.
            TestAnimationThreshHold_2 = lAvatarsOfBg.Count + TestAnimationThreshHold_1;
            List<int> lAvatarIDs = new List<int>();
            List<int> lRecipeAnimationIDs = new List<int>();
            List<int> lItemAnimationIDs1 = new List<int>();
            List<int> lItemAnimationIDs2 = new List<int>();
            List<int> lItemAnimationIDs3 = new List<int>();
            List<int> lAvatarInitAnimationIDs = new List<int>();
            List<List<int>> listOfListOfAnimationIDs = new List<List<int>>();

            int i = 0;
            IMP_AvatarWeight avatarWeight;
            IMP_ItemWeight itemWeight = null;
            for (i = 0; i < lAvatarsOfBg.Count; i++)
            {
                avatarWeight = lAvatarsOfBg[i];
                lAvatarIDs.Add(avatarWeight.avatar_id);
                IMP_RecipeWeight recipe = reciepDic.GetRecipeByAvatarID(avatarWeight.avatar_id, avatarDic.GetCharacterByID(avatarWeight.avatar_id).getItemsID());
                lRecipeAnimationIDs.Add(recipe.aninamtion_id);
                List<int> lIteIDs = avatarDic.GetCharacterByID(avatarWeight.avatar_id).getItemsID();
                itemWeight = itemWeightDic.GetItemWeight(lIteIDs[0]);
                lItemAnimationIDs1.Add(itemWeight.animation_id);
                itemWeight = itemWeightDic.GetItemWeight(lIteIDs[1]);
                lItemAnimationIDs2.Add(itemWeight.animation_id);
                itemWeight = itemWeightDic.GetItemWeight(lIteIDs[2]);
                lItemAnimationIDs3.Add(itemWeight.animation_id);
                lAvatarInitAnimationIDs.Add(avatarWeight.init_animation);
            }
            listOfListOfAnimationIDs.Add(lRecipeAnimationIDs);
            listOfListOfAnimationIDs.Add(lItemAnimationIDs1);
            listOfListOfAnimationIDs.Add(lItemAnimationIDs2);
            listOfListOfAnimationIDs.Add(lItemAnimationIDs3);
            listOfListOfAnimationIDs.Add(lAvatarInitAnimationIDs);
            if (testAnimationIndex >= TestAnimationThreshHold_2) testAnimationIndex = 0;

            int offset = 0;
            if (testAnimationIndex < TestAnimationThreshHold_1)
            {
                offset = testAnimationIndex + 1;
                List<int> lAnimationIDs = listOfListOfAnimationIDs[offset];
                for (i = 0; i < lAnimationIDs.Count; i++)
                {
                    int avatarID = lAvatarIDs[i];
                    int tAnimationID = lAnimationIDs[i];
                    IAvatarAnimation tani = avatarAnimationList.GetAnimationByID(tAnimationID);
                    List<int> lOnFloorIndex = posForbidDic.GetForbiddenPosition(tAnimationID, user.myPageData.currentBGID).GetForbiddenPos();
                    view.SetAvatarAnimationTest(avatarID, null, tani, lOnFloorIndex, 0, 0);
                }
            }
            else
            {
                offset = testAnimationIndex - TestAnimationThreshHold_1;
                for (i = 0; i < listOfListOfAnimationIDs.Count; i++)
                {
                    List<int> lAnimationIDs1 = listOfListOfAnimationIDs[i];
                    // This stops after as many lists as there are avatars; for example, with 3
                    // avatars and index 5 (offset 1), avatar 1 gets its recipe animation, avatar 2
                    // its first item animation and avatar 0 its second item animation.
                    if (i >= lAnimationIDs1.Count) break;
                    int index = (offset + i) % lAnimationIDs1.Count;
                    int tAnimationID = lAnimationIDs1[index];
                    int avatarID = lAvatarIDs[index];
                    IAvatarAnimation tani = avatarAnimationList.GetAnimationByID(tAnimationID);
                    List<int> lOnFloorIndex = posForbidDic.GetForbiddenPosition(tAnimationID, user.myPageData.currentBGID).GetForbiddenPos();
                    view.SetAvatarAnimationTest(avatarID, null, tani, lOnFloorIndex, 0, 0);
                }
            }
            testAnimationIndex++;
        }

        /// <summary>
        /// Maps item IDs to their icon names, keeping the order of the input.
        /// </summary>
        List<string> GetAllItems4Show(List<int> items)
        {
            List<string> itemNames = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                string name = avatarItemDic.GetAvatarItemByID(items[i]).icon_name;
                itemNames.Add(name);
            }
            return itemNames;
        }

        /// <summary>
        /// Returns an item list and a recipe for an avatar. If its saved items match a recipe, it
        /// returns the recipe's items and the recipe. If not, it returns one saved item picked at
        /// random and null. With no saved items, it returns an empty list and null. Random.Range
        /// with int bounds excludes Count, so the picked index is always valid. Both non-empty
        /// results are also appended to excludeItems.
        /// </summary>
        KeyValuePair<List<int>, IMP_RecipeWeight> GetRecipeAndItems(int avatar_id)
        {
            List<int> items = user.myPageData.GetAvatatItems(avatar_id);
            if (items != null && items.Count > 0)
            {
                IMP_RecipeWeight recipe = reciepDic.GetRecipeByAvatarID(avatar_id, items);
                if (recipe != null)
                {
                    List<int> recipeItems = recipe.GetItemIDs();
                    AddToExcludeItems(recipeItems);
                    return new KeyValuePair<List<int>, IMP_RecipeWeight>(recipeItems, recipe);
                }
                else
                {
                    List<int> temItems = new List<int>();
                    int randomItemID = items[UnityEngine.Random.Range(0, items.Count)];
                    temItems.Add(randomItemID);
                    AddToExcludeItems(temItems);
                    return new KeyValuePair<List<int>, IMP_RecipeWeight>(temItems, null);
                }
            }
            return new KeyValuePair<List<int>, IMP_RecipeWeight>(new List<int>(), null);
        }

        /// <summary>
        /// Adds percent only to avatars already in the map and clamps the result to 0–100; for
        /// example, 80 plus 30 gives 100 and 20 minus 50 gives 0. IDs that are not in the map are
        /// ignored, so item weights cannot bring in avatars the background has no weight for.
        /// </summary>
        void AddItemPercent(int avatar_id, int percent, Dictionary<int, int> avatar_percent_map)
        {
            if (avatar_percent_map.ContainsKey(avatar_id))
            {
                int temPercent = avatar_percent_map[avatar_id];
                percent += temPercent;
                if (percent > 100)
                {
                    percent = 100;
                }
                if (percent < 0)
                {
                    percent = 0;
                }
                avatar_percent_map[avatar_id] = percent;
            }
        }
        #region  Event
        public void onBack()
        {
            managedViewEvent.Dispatch("!Cancel");
        }

        /// <summary>
        /// Commits the background picked in the view and recomputes the lean types from the
        /// selection. It clears the stored avatar list so the next OnShow rolls avatars again, then
        /// saves.
        /// </summary>
        public void onSave()
        {
            user.myPageData.currentBGID = view.currentBgID;
            user.myPageData.leanAvatarIDs.Clear();
            user.myPageData.leanAvatarIDs = GetLeanAvatarID(user.myPageData.selectItems);

            user.myPageData.SetLastShowAvatars(null);
            saveuser.Dispatch(true);
        }

        public void onRecipe()
        {
            managedViewEvent.Dispatch("!ShowMypageRecipe");
        }

        public void onShare(Pitaya.Services.SocialType type)
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!ShowMypageShare");
        }

        public void OnResumeDrag()
        {
            view.ResumeDrag();
        }

        public void onTantou()
        {
            // Does nothing until onSave has produced at least one lean type; the talk lines are
            // filled before the view receives the types.
            if (user.myPageData.leanAvatarIDs.Count > 0)
            {
                AddTantouTalk();
                view.SetTantou(user.myPageData.leanAvatarIDs);
            }

        }

        void AddTantouTalk()
        {
            // Clearing first keeps repeated taps from adding the four localized lines again.
            view.tantouTalk.Clear();
            var tStr = localizationService.GetText("mypage_tantou_talk2");
            view.tantouTalk.Add(tStr);
            tStr = localizationService.GetText("mypage_tantou_talk3");
            view.tantouTalk.Add(tStr);
            tStr = localizationService.GetText("mypage_tantou_talk4");
            view.tantouTalk.Add(tStr);
            tStr = localizationService.GetText("mypage_tantou_talk5");
            view.tantouTalk.Add(tStr);
        }

        /// <summary>
        /// The shared confirm context is filled before the dispatch that shows it; confirming calls
        /// GiveUpRecipeAward, which hands off to the view.
        /// </summary>
        public void onConfirmRecipeAward()
        {
            commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
            commonConfirmContext.descLabel = localizationService.GetText("UI_mypage_modifyconfirm");
            commonConfirmContext.titleLabel = localizationService.GetText("code_Msg");
            commonConfirmContext.callback = GiveUpRecipeAward;
            commonConfirmContext.state = CommonConfirmState.CONFIRM;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        public void GiveUpRecipeAward()
        {
            view.GiveUpAward();
        }

        void onChangeBg(int bg)
        {
            // Only the item list of the view follows the background being previewed; currentBGID
            // in the user data changes only in onSave.
            view.allItemsOfBg = avatarItemDic.GetAvatarGotItems(user.myPageData.GetItemsOfbg(bg));
        }

        /// <summary>
        /// Pays a recipe's prize. Diamonds go through HandleCurrency and syncEcnomicLaw, hearts are
        /// added to energy, and other types pay nothing here. The reward state is set in every
        /// case, so SetAnimation stops passing recipe IDs.
        /// </summary>
        public void OnClickRecipeAnimation(int recipeID)
        {
            IMP_RecipeWeight recipe = reciepDic.GetRecipeByID(recipeID);
            IReward cReward = rewardDic.GetItemByID(recipe.prize_id);
            int rewardAmount = cReward.num;
            // rewardAmount is the absolute value, capped at 999 for diamonds, and it is used in
            // the tag and in the dialog; for example, num 1500 gives "MypageR999" and 999. The
            // currency calls receive cReward.num itself.
            if (rewardAmount < 0) rewardAmount = -rewardAmount;

            if (cReward.type == (int)Reward.REWARD_TYPE.DIAMOND)//得到金币
            {
                if (rewardAmount > 999)
                {
                    rewardAmount = 999;
                }
                pitaya.syncEcnomicLaw(user.HandleCurrency(cReward.num, false, "MypageR" + rewardAmount, 1), "MypageR" + rewardAmount, null);
            }
            else if (cReward.type == (int)Reward.REWARD_TYPE.HEART)
            {
                user.energy += cReward.num;
            }
            user.myPageData.SetRecipeRewardState(true);
            saveUser.Dispatch(true);
            updateUI.Dispatch();
            // The shared context is reset and then filled with the reward title, description, icon
            // and amount; the dispatch at the end shows it.
            commonConfirmContext.Reset();
            cReward.desc = localizationService.GetText(cReward.desc_key);
            var realDesc = String.Format(cReward.desc, rewardAmount.ToString());
            commonConfirmContext.descLabel = localizationService.GetText("mypage_reward_des");
            commonConfirmContext.titleLabel = localizationService.GetText("mypage_reward_title");
            commonConfirmContext.icon = cReward.icon;
            commonConfirmContext.num = rewardAmount;

            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = 1;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        void OnClickAvatarReward(int avatarID)
        {
            if (avatarID > 0)
            {
                // The reward is read and then set to 0 before it is paid, so a second click on the
                // same avatar finds 0 and pays nothing; avatar IDs at or below 0 are ignored.
                int rewardID = user.myPageData.GetRewardID(avatarID);
                user.myPageData.SetRewardID(avatarID, 0);
                if (rewardID > 0)
                {
                    IReward cReward = rewardDic.GetItemByID(rewardID);
                    rewardHelper.AddRewardByID(rewardID);
                    saveUser.Dispatch(true);
                    updateUI.Dispatch();
                    commonConfirmContext.Reset();
                    int rewardAmount = cReward.num;

                    cReward.desc = localizationService.GetText(cReward.desc_key);
                    var realDesc = String.Format(cReward.desc, rewardAmount.ToString());
                    commonConfirmContext.descLabel = localizationService.GetText("mypage_reward_des");
                    commonConfirmContext.titleLabel = localizationService.GetText("mypage_reward_title");
                    commonConfirmContext.icon = cReward.icon;
                    commonConfirmContext.num = cReward.num;

                    commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                    commonConfirmContext.state = 1;
                    managedViewEvent.Dispatch("!ShowCommonView");
                }
            }
        }


        void onResetData()
        {
            // Also called at the end of OnShow.
            user.myPageData.ResetMypageTipData();
        }

        void OnGacha()
        {
            audioService.Play(AudioId.NeutralButton, true);
            // The gacha event name is prefixed with _screenId, as in onShare, unlike the back and
            // recipe events.
            managedViewEvent.Dispatch(_screenId + "!ShowGacha");
        }
        #endregion
    }
}
