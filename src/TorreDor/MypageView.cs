/*
 * Runs the personal page screen: a main menu and two editing panels, one for items and one for the
 * background, switched by index through uis. Edits are staged in tmpSelectItems and tmpCurrentBgID
 * and are copied into selectItems and currentBgID only on save, which raises onSave and the other
 * events for the listener. SetBg must run before any arrange or avatar call, because the loaded
 * background's PositionGrid supplies every slot that items and avatars are parented to. Button
 * handlers lock the UI and then do their work after a short coroutine delay. isModified records a
 * save until Refresh clears it, and Remove raises onResetData while it is still set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace TorreDor 
{
	public class MypageView : WireableView, IMypageView 
	{
	
		/// <summary>
		/// Each value is cast to an index into uis, so the inspector order of uis must be MainMenu,
		/// ItemUI, BGUI.
		/// </summary>
		enum UI_TYPE {
			MainMenu,
			ItemUI,
			BGUI,
		};

        private const int X_OFFSET = 400;
        private const int Y_OFFSET = 100;
        public GameObject bgContainer;
		public GameObject[] uis;
		public UIGrid tantouGrid; //only for tantou avatar
		public GameObject tantouTip;
		public UILabel tantouTipLabel;
        private PositionGrid positionGrid;

      
        /// <summary>
        /// SetItemNum reads the first item_upper_limit entries, so this array must hold at least
        /// that many indicators.
        /// </summary>
        public MypageIndex[] num_index_grid;
        public int item_upper_limit { get; set; }
        public GameObject num_limit_tip;

        public GameObject recipeBoxCollider;
        public NewTip itemEditBtn;
        public NewTip bgEditBtn;

        #region fields
        /// <summary>
        /// Whether the user has changed the position of the item.
        /// If the user doesn't change the position, then we don't need to save the
        /// changes.
        /// </summary>
        private bool isModified { get; set; }

        /// <summary>
        /// Committed item ids shown on the page; only OnItemSave and OnBGSave change it.
        /// </summary>
        public List<int> selectItems { get; set; }
        /// <summary>
        /// Staged selection while the item panel is open; it is seeded from selectItems, toggled by
        /// OnClickItem, and cleared on save or cancel.
        /// </summary>
        private List<int> tmpSelectItems = new List<int>();
        public List<IAvatarItem> allItemsOfBg { get; set; }
        public List<KeyValuePair<int, string>> bgThums { get; set; }

        /// <summary>
        /// Maps an avatar id to the name of the position object it was first placed at, so later
        /// SetAvatarAnimation calls put it back in the same spot.
        /// </summary>
        private Dictionary<int, string> _last_avatar_pos_map = new Dictionary<int, string>();

        public Dictionary<int, string> last_avatar_pos_map { get { return _last_avatar_pos_map; } }
        private List<string> _tantouTal = new List<string>();

        /// <summary>
        /// RandomTalk indexes this list, so it must be non-empty whenever the speech-bubble loop
        /// runs.
        /// </summary>
        public List<string> tantouTalk { get { return _tantouTal; } }

        public int currentBgID {get; set;}
        /// <summary>
        /// Staged background id: it equals currentBgID when the panel opens and is reset to 0 after
        /// save or cancel.
        /// </summary>
        private int tmpCurrentBgID { get; set; }
        /// <summary>
        /// newBg and newItem are counts; any value above zero lights the matching edit button's tip
        /// in Refresh.
        /// </summary>
        public int newBg { get; set; }
        public int newItem { get; set; }
		public bool isShowAvatar { get; set; }
        #endregion

        public MypageAvatarEffect avatarEffectCollider;
        public GameObject avatarEffectPanel;
        public GameObject animationTest;

        public event Action onBack;
        public event Action onSave;
        public event Action<Pitaya.Services.SocialType> onShare;
        public event Action onRecipe;
        public event Action onTantou;
        public event Action<int> onChangeBg;
        public event Action<int> onClickRecipeAnimation;
        public event Action<int> onClickAvatarReward;
        public event Action onResetData;
        public event Action onGacha;
        public event Action onTestAnimation;

        /// <summary>
        /// ShouldProcessTouch returns this value. It is false between OnRecipe and ResumeDrag, and
        /// during that time every FingerGestures touch is rejected.
        /// </summary>
        [HideInInspector]
        public bool IsFingerGestureOk = true;

		public override void Refresh()
        {
            if (newBg > 0) { bgEditBtn.SetState(true); }
            if (newItem > 0) { itemEditBtn.SetState(true); }

            // After every action, the modified flag should be set to false
            isModified = false;
            animationTest.SetActive(false);
        }

        public override void Remove()
        {
            // Stops pending HideNumLimitTip, HideTantouTip and RandomTalk timers so they do not
            // fire after the view is removed.
            CancelInvoke();
            if (isModified)
            {
                onResetData();
            }
        }

        //IGestureZone
        bool ShouldProcessTouch(int fingerIndex, Vector2 position)
        {
            return IsFingerGestureOk;
        }

        /// <summary>
        /// Builds the prefab name from the argument: for example, background id 3 loads "BG_3". Any
        /// old background is destroyed first, and positionGrid is switched to the new grid.
        /// </summary>
        public void SetBg(string bg_name)
        {
			var newprefab = GetBgPrefab("BG_" + bg_name);
			NGUITools.DestroyChildren(bgContainer.transform);
			
			newprefab.transform.SetParent(bgContainer.transform);
			newprefab.transform.localPosition = Vector3.zero;
			newprefab.transform.localScale = Vector3.one;
			newprefab.gameObject.SetActive(true);
            positionGrid = newprefab.GetComponent<PositionGrid>();
        }

		/// <summary>
		/// Example: with item_upper_limit 5 and num 2, indicators 0 and 1 turn on and 2 to 4 turn
		/// off.
		/// </summary>
		void SetItemNum(int num)
		{
			for(int i=0;i< item_upper_limit;i++)
			{
				MypageIndex mypageIndex = num_index_grid[i];
				if(i < num)
				{
					mypageIndex.SetIndexState(true);
				}else
				{
					mypageIndex.SetIndexState(false);
				}
			}
		}

        /// <summary>
        /// Icon i goes into slot i of the current grid, so itemPositions must have at least as many
        /// slots as there are icons. Callers clear the old items first.
        /// </summary>
        public void ArrangeItemsByName(List<string> itemIcons)
        {
            int i = 0;
            for (i = 0; itemIcons != null && i < itemIcons.Count; ++i)
            {
                
                var itemPrefab = GetItemPrefab("Item");
                Transform t = positionGrid.itemPositions[i].transform;
				itemPrefab.transform.SetParent(t);
				itemPrefab.transform.localPosition = Vector3.zero;
				itemPrefab.transform.localScale = Vector3.one;
				itemPrefab.SetActive(true);
				itemPrefab.GetComponent<UISprite> ().spriteName = itemIcons [i];
            }
        }

        /// <summary>
        /// Works on a copy so the caller's list is left unchanged. A blank entry with id 0 is
        /// appended at the end, and OnClickItem treats id 0 as the gacha button.
        /// </summary>
        public void SetItemScrollView(List<IAvatarItem> items, List<int> selectItemsParam, int newItem)
        {
            if (items != null && items.Count > 0)
            {
				var mypageFrame = GetUI(UI_TYPE.ItemUI).GetComponentInChildren<MypageScrollView> ();
				var itemListTest = new List<IAvatarItem>();
				itemListTest.AddRange(items);
				IAvatarItem itemEnd = new AvatarItem ();
				itemEnd.attach_name = "";
				itemEnd.icon_name = "";
				itemEnd.id = 0;
				itemListTest.Insert(items.Count, itemEnd);
                mypageFrame.SetItems(itemListTest, selectItemsParam, newItem);
            }
        }

		void ClearScrollView(UI_TYPE type)
		{
			
			var mypageFrame = GetUI(type).GetComponentInChildren<MypageScrollView> ();
			mypageFrame.Clear ();
		}

        /// <summary>
        /// The panel is cleared before refilling so thumbnails do not pile up. newBg is passed
        /// along so new backgrounds can be marked.
        /// </summary>
        public void SetBGThumbs(List<KeyValuePair<int, string>> bgThumbs, int currentbg)
        {
            if (bgThumbs != null && bgThumbs.Count > 0)
            {
                var mypageFrame = GetUI(UI_TYPE.BGUI).GetComponentInChildren<MypageScrollView>();
                mypageFrame.Clear();
                mypageFrame.SetItems(bgThumbs, currentbg, newBg);
            }
        }

        /// <summary>
        /// Uses avatar id 0 with no items, and the position is drawn from the free pool.
        /// </summary>
        public void SetSpecialAnimation(IAvatarAnimation animation, List<int> forbiddenPos)
        {
            ShowAvatarGroup();
            AddAvatar(0, null, animation, GetPositionOfCurrentBg(forbiddenPos, animation.space));
        }

        /// <summary>
        /// A null or an empty forbidden list both reach GetRandomPosition. The chosen slot is
        /// removed with its space so later avatars cannot take it, and the result is null when
        /// nothing fits.
        /// </summary>
        private AStartIndex GetPositionOfCurrentBg(List<int> forbiddenPos, int space)
        {
            if (forbiddenPos == null || forbiddenPos.Count == 0)
            {
                AStartIndex index = positionGrid.GetRandomPosition(space, null);
                if (index != null)
                {
                    positionGrid.RemovePosition(index, space);
                }
                return index;
            }
            else
            {
                AStartIndex index = positionGrid.GetRandomPosition(space, forbiddenPos);
                if (index != null)
                {
                    positionGrid.RemovePosition(index, space);
                }
                return index;
            }
        }

        /// <summary>
        /// On the first call for an avatar, a free slot is chosen and its name is recorded. Later
        /// calls look that name up in the current grid and take the slot out of the free pool
        /// again. If the name is not found, a null parent is passed on.
        /// </summary>
        public void SetAvatarAnimation(int avatar_id, List<int> items, IAvatarAnimation animation, List<int> forbiddenPos, int recipeID, int reward)
        {
            ShowAvatarGroup();
            //check if avatar has a position recorded before
            if (last_avatar_pos_map.ContainsKey(avatar_id))
            {
                string parentname = last_avatar_pos_map[avatar_id];
                AStartIndex parent = positionGrid.GetPositionByName(parentname);
                if (parent != null)
                {
                    positionGrid.RemovePosition(parent, animation.space);
                }
                AddAvatar(avatar_id, items, animation, parent, recipeID, reward);
            }
            else
            {
                AStartIndex parent = GetPositionOfCurrentBg(forbiddenPos, animation.space);
                if (parent != null)
                {
                    last_avatar_pos_map.Add(avatar_id, parent.gameObject.name);
                }
                AddAvatar(avatar_id, items, animation, parent, recipeID, reward);

            }
        }

        /// <summary>
        /// Always draws a fresh random slot and never records it in last_avatar_pos_map.
        /// </summary>
        public void SetAvatarAnimationTest(int avatar_id, List<int> items, IAvatarAnimation animation, List<int> forbiddenPos, int recipeID, int reward)
        {
            ShowAvatarGroup();
            AStartIndex parent = GetPositionOfCurrentBg(forbiddenPos, animation.space);
            AddAvatar(avatar_id, items, animation, parent, recipeID, reward);

        }

        private void AddAvatar(int avatarID, List<int> items, IAvatarAnimation animation, AStartIndex parent, int receipID = 0, int reward = 0)
        {
            return;
        }

        /// <param name="avatar_id">0 when giving recipe to the player</param>
        private GameObject AddRecipeColliderBox(int recipeID, AStartIndex parent, int avatar_id = 0)
        {
            var colliderbox = NGUITools.AddChild(parent.gameObject, recipeBoxCollider);
            var script = colliderbox.GetComponent<MypageRecipeData>();
            script.recipeID = recipeID;
            script.avatar_id = avatar_id;
            colliderbox.SetActive(true);
            colliderbox.transform.localScale = new Vector3(parent.scale, parent.scale, 1);
            return colliderbox;
        }

        /// <summary>
        /// The effect is parented to avatarEffectPanel, not to the slot, and copies the slot's
        /// local position. It lines up only if both share a coordinate frame.
        /// </summary>
        private GameObject AddAvatarEffect(AStartIndex parent)
        {
            var colliderbox = NGUITools.AddChild(avatarEffectPanel, avatarEffectCollider.gameObject);
            colliderbox.SetActive(true);
            colliderbox.transform.localPosition = parent.transform.localPosition;
            colliderbox.transform.localScale = new Vector3(parent.scale, parent.scale, 1);
            return colliderbox;
        }

        /// <summary>
        /// A positive recipe id reports a recipe, and anything else reports the avatar reward. The
        /// box is destroyed either way, so each tap box works once.
        /// </summary>
        public void OnClickRecipe(MypageRecipeData recipeData)
        {
            if (recipeData.recipeID > 0)
            {
                onClickRecipeAnimation(recipeData.recipeID);
            }
            else
            {
                onClickAvatarReward(recipeData.avatar_id);
            }
            Destroy(recipeData.gameObject);
        }

        public void OnClickAvatar(MypageAvatarEffect collider)
        {
            // The collider's name must parse as an integer, or int.Parse throws before the effect
            // plays.
            int aid = int.Parse(collider.name.Trim());
            collider.Play();
        }

        private GameObject GetItemPrefab(string itemName)
        {
            return GetPrefab("Prefabs/MyPage/Item/", itemName);
        }

        private GameObject GetBgPrefab(string bg_name)
        {
            return GetPrefab("Prefabs/MyPage/BG/", bg_name);
        }

        private GameObject GetTantouPrefab(int avatar_id)
        {
            return GetPrefab("Prefabs/MyPage/Tantou/", "tantou_" + avatar_id);
        }

		/// <summary>
		/// Each call instantiates a new copy, and the caller parents and activates it.
		/// </summary>
		private GameObject GetPrefab(string path, string prefabname)
        {
		    return UnityEngine.Object.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal(path + prefabname) as GameObject);
        }

        #region Event Handlers

        public void OnBack()
        {
            // When LockUI refuses, an earlier tap still holds the lock and this tap is dropped.
            // The action runs 0.2 s later, inside the 0.4 s lock.
            if (!LockUI (0.4f))
                return;
			StartCoroutine (DelayInvoke (DelayOnBack, 0.2f));
        }

		/// <summary>
		/// Hides the bubble and destroys the avatar effects before handing control back through
		/// onBack.
		/// </summary>
		void DelayOnBack()
		{
            tantouTip.gameObject.SetActive(false);
            NGUITools.DestroyChildren(avatarEffectPanel.transform);
            onBack();
		}

		/// <summary>
		/// Activates exactly the panel at the type's index and deactivates all others.
		/// </summary>
		void GotoUI(UI_TYPE type)
		{
			var index = (int)type;
			for (var i = 0; i< uis.Length; i++) {
				if (i == index) {
					uis [i].gameObject.SetActive (true);
				} else {
					uis [i].gameObject.SetActive (false);
				}
			}
		}

		GameObject GetUI(UI_TYPE type)
		{
			var index = (int)type;
			return uis [index];
		}

        public void OnEditItem()
        {
            if (!LockUI (0.4f))
                return;
			StartCoroutine (DelayInvoke (DelayOnEditItem, 0.2f));
        }

		/// <summary>
		/// The staged list is filled from the committed one before the scroll view is built, so the
		/// panel opens showing the current selection and the indicator count matches it.
		/// </summary>
		void DelayOnEditItem()
		{
			HideTantouAvatar ();
			ArrangeItems (selectItems);
			tmpSelectItems.Clear ();
			tmpSelectItems.AddRange (selectItems);
			GotoUI (UI_TYPE.ItemUI);
			SetItemNum (selectItems.Count);
			SetItemScrollView (allItemsOfBg, tmpSelectItems, newItem);
		}

        public void OnEditBG()
        {
            if (!LockUI (0.4f))
                return;

			StartCoroutine (DelayInvoke (DelayOnEditBG, 0.2f));
        }

		void DelayOnEditBG()
		{
			HideTantouAvatar ();
            // Seeding the staged id makes IsBgModify false until a different thumbnail is picked.
            tmpCurrentBgID = currentBgID;
			GotoUI(UI_TYPE.BGUI);
			SetBGThumbs(bgThums, tmpCurrentBgID);
		}
        /// <summary>
        /// There are three outcomes. A changed selection is committed, then onSave and onTantou
        /// fire. An unchanged selection after an earlier save only redraws and fires onTantou.
        /// Otherwise the previous display is restored: the avatar group if isShowAvatar is set, or
        /// else the tantou grid and items.
        /// </summary>
        public void OnItemSave()
        {
			HideTantouAvatar ();
            ClearScrollView(UI_TYPE.ItemUI);
			if (IsItemModify ()) {
				isModified = true;
				selectItems.Clear ();
				selectItems.AddRange (tmpSelectItems);
				ArrangeItems (selectItems);
				GotoUI (UI_TYPE.MainMenu);
				onSave ();
				onTantou ();

			} else {
				if (isModified) {
					ArrangeItems(selectItems);
					GotoUI(UI_TYPE.MainMenu);
					onTantou();
				} else
				{
					if (isShowAvatar)
					{
						ShowAvatarGroup();
						GotoUI(UI_TYPE.MainMenu);
					} else {
						ShowTantouAvatar();
						ArrangeItems (selectItems);
						GotoUI (UI_TYPE.MainMenu);
					}

				}
			}
			tmpSelectItems.Clear ();
        }

        /// <summary>
        /// Drops the staged selection and restores the display in the same way as an unchanged
        /// save.
        /// </summary>
        public void OnItemCancel()
        {
			HideTantouAvatar ();
			tmpSelectItems.Clear ();
			ClearScrollView(UI_TYPE.ItemUI);

			if (isModified) {
				ArrangeItems (selectItems);
				GotoUI (UI_TYPE.MainMenu);
				onTantou ();
			}else
			{
				if (isShowAvatar)
				{
					ShowAvatarGroup();
					GotoUI(UI_TYPE.MainMenu);
				} else {
					ShowTantouAvatar ();
					ArrangeItems (selectItems);
					GotoUI (UI_TYPE.MainMenu);
				}

			}
        }

        /// <summary>
        /// A new background empties both item lists, so the page starts with no items. onChangeBg
        /// receives the new id after onSave and onTantou have run.
        /// </summary>
        public void OnBGSave()
        {
			HideTantouAvatar ();
			ClearScrollView(UI_TYPE.BGUI);

			if (IsBgModify ()) {
				isModified = true;
				currentBgID = tmpCurrentBgID;
				selectItems.Clear();
                tmpSelectItems.Clear();
				ArrangeItems (selectItems);
				GotoUI (UI_TYPE.MainMenu);
				
				onSave ();
				onTantou ();
                onChangeBg(currentBgID);
            } else {
				if (isModified) {
					ArrangeItems(selectItems);
					GotoUI(UI_TYPE.MainMenu);
					onTantou();
				} else
				{
					if (isShowAvatar)
					{
						ShowAvatarGroup();
						GotoUI(UI_TYPE.MainMenu);
					} else {
						ShowTantouAvatar();
						ArrangeItems (selectItems);
						GotoUI (UI_TYPE.MainMenu);
					}

				}
			}
            // Cleared so the next background edit starts from a fresh seed.
            tmpCurrentBgID = 0;
        }

        public void OnBGCancel()
        {
			HideTantouAvatar ();
            tmpCurrentBgID = 0;
            // Reloads the committed background, because OnClickBGItem replaces it with a preview
            // of the picked one.
            SetBg(currentBgID.ToString());

            ClearScrollView(UI_TYPE.BGUI);
			if (isModified) {
                ArrangeItems(selectItems);
				GotoUI (UI_TYPE.MainMenu);
				onTantou ();
            }else
			{
				if (isShowAvatar)
				{
					ShowAvatarGroup();
					GotoUI(UI_TYPE.MainMenu);
				} else {
					ShowTantouAvatar ();
					ArrangeItems (selectItems);
					GotoUI (UI_TYPE.MainMenu);
				}

			}
        }

        public void OnShare()
        {
            if (!LockUI (0.4f))
                return;

			StartCoroutine (DelayInvoke (DelayOnShare, 0.2f));
        }

		void DelayOnShare()
		{
			// Always passes the Line network.
			onShare (Pitaya.Services.SocialType.Line);
		}


		#endregion

		/// <summary>
		/// Switches to the item group and clears the slots before placing icons. Ids with no match
		/// in allItemsOfBg are placed with an empty icon name.
		/// </summary>
		public void ArrangeItems(List<int> items)
		{
			ShowItemGroup ();
			//strange! the items will be displayed different if dont clear item group
			ClearItems();
			if (items.Count > 0)
			{
				var itemids = new List<string> ();
				for (int i = 0; i < items.Count; i++) {
					var icon = GetItemIcon (items [i]);
					itemids.Add (icon);
				}
				ArrangeItemsByName (itemids);
			}

		}
			
		/// <summary>
		/// True only when the staged background differs from the committed one.
		/// </summary>
		private bool IsBgModify()
        {
            if (currentBgID != tmpCurrentBgID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the two lists as multisets and ignores order. Example: saved [1,2,2] and staged
        /// [2,1,2] are equal, so the result is false. With staged [1,2,3], id 3 is not found in the
        /// saved copy, so the result is true.
        /// </summary>
        private bool IsItemModify()
        {
            if (tmpSelectItems.Count != selectItems.Count)
            {
                return true;
            }

            List<int> oriItems = new List<int>();
            oriItems.AddRange(selectItems);
            for (var i = 0; i < tmpSelectItems.Count; i++)
            {
                int itemId = tmpSelectItems[i];
                if (oriItems.Contains(itemId))
                {
                    oriItems.Remove(itemId);
                }
                else
                {
                    return true;
                }
            }

            if (oriItems.Count != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Installs the global touch filter and closes it, so gestures are blocked until ResumeDrag
        /// runs.
        /// </summary>
        public void OnRecipe()
        {
            FingerGestures.GlobalTouchFilter = ShouldProcessTouch;
            IsFingerGestureOk = false;
            onRecipe();
        }

        /// <summary>
        /// Id 0 is the blank tail entry and opens gacha. Other items toggle in the staged list. At
        /// item_upper_limit, the limit tip shows for 2.5 s, and the activeSelf check stops extra
        /// hide timers from stacking. The page then previews the staged list.
        /// </summary>
        public void OnClickItem(MyPage_UI_Item item)
        {
            if (item.itemID == 0)
            {
                onGacha();
                return;
            }
            if (item.currentState == MyPage_UI_Item.SelectState.Select)
            {
                item.SetState(MyPage_UI_Item.SelectState.Unselect);
				tmpSelectItems.Remove(item.itemID);
				SetItemNum(tmpSelectItems.Count);
            }else
            {
                if (tmpSelectItems.Count >= item_upper_limit)
                {
                    if (!num_limit_tip.activeSelf)
                    {
                        num_limit_tip.gameObject.SetActive(true);
                        Invoke("HideNumLimitTip", 2.5f);
                    }
                    
                }
                else
                {
                    item.SetState(MyPage_UI_Item.SelectState.Select);
					tmpSelectItems.Add(item.itemID);
					SetItemNum(tmpSelectItems.Count);
                }
            }
            ArrangeItems(tmpSelectItems);
        }

        private void HideNumLimitTip()
        {
            num_limit_tip.gameObject.SetActive(false);
        }

        public void OnClickBGItem(MyPage_UI_Item item)
        {
            // Id 0 is the add-new-background entry and does nothing here.
            if (item.itemID == 0) //add new bg button
            {
                return;
            }
			// Resets every thumbnail before selecting this one, so only one stays highlighted.
			GetUI(UI_TYPE.BGUI).GetComponentInChildren<MypageScrollView>().ResetState();
			item.SetState(MyPage_UI_Item.SelectState.Select);
            // Items and avatars are cleared and the background is reloaded only when the pick
            // changes, so re-tapping the same thumbnail costs nothing.
            if (item.itemID != tmpCurrentBgID)
            {
                tmpCurrentBgID = item.itemID;
                ClearItems();
                ClearAvatars();
                SetBg(tmpCurrentBgID.ToString());
            }
        }

		/// <summary>
		/// Linear search of allItemsOfBg; returns an empty string when the id is not found.
		/// </summary>
		string GetItemIcon(int id)
		{
			for (var i = 0; i < allItemsOfBg.Count; i++) {
				IAvatarItem item = allItemsOfBg [i];
				if (item.id == id) {
					return item.icon_name;
				}
			}
			return "";
		}

        /// <summary>
        /// Removes the touch filter and reopens gestures after OnRecipe.
        /// </summary>
        public void ResumeDrag()
        {
            FingerGestures.GlobalTouchFilter = null;
            IsFingerGestureOk = true;
        }

        /// <summary>
        /// Each character is created hidden at scale 200 and the grid is laid out. DelayTantou then
        /// reveals the characters one by one.
        /// </summary>
        public void SetTantou(List<int> avatar_ids)
        {
            StopCoroutine("DelayTantou");
            CancelInvoke("HideTantouTip");
            CancelInvoke("RandomTalk");
            ClearTantouAvatar();
            ShowTantouAvatar();

            for (var i = 0; i < avatar_ids.Count; i++)
            {
                var id = avatar_ids[i];
                GameObject item = GetTantouPrefab(id);
                tantouGrid.AddChild(item.transform);
                item.gameObject.SetActive(false);
                item.transform.localScale = new Vector3(200, 200, 1);
            }

            tantouGrid.Reposition();

			StartCoroutine ("DelayTantou");

        }
        /// <summary>
        /// Waits for the layout, then reveals children from last to first, 0.15 s apart. Each
        /// child's sprites get sorting order 5 plus its index, and the highest child y is tracked.
        /// After 0.6 s the bubble is placed 300 units above that child, and its hide is scheduled
        /// 2.5 s later.
        /// </summary>
        IEnumerator DelayTantou() 
        {
            yield return new WaitForSeconds(0.15f);
            List<Transform> children = tantouGrid.GetChildList();
            var y_offset = 0f;
            for ( var i = children.Count - 1; i >=0; i--)
            {
                var child = children[i];
                if (y_offset < child.localPosition.y)
                {
                    y_offset = child.localPosition.y;
                }
                child.gameObject.SetActive(true);
                var renderers = children[i].GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer r in renderers)
                {
                    r.sortingLayerID = 4; //UINew
                    r.sortingOrder = 5 + i;
                }
                Animation ani = child.GetComponentInChildren<Animation>();
                ani.wrapMode = WrapMode.Once;
                ani.Play("New Animation");

                yield return new WaitForSeconds(0.15f);
            }

            yield return new WaitForSeconds(0.6f);

            if (children.Count > 0)
            {
                var parentY = tantouGrid.transform.localPosition.y;
                tantouTip.transform.localPosition = new Vector3(tantouTip.transform.localPosition.x, y_offset + parentY + 300, 0f);
                tantouTip.SetActive(true);
                Animation ani = tantouTip.GetComponent<Animation>();
                ani["tantou_tip"].speed = 1f;
                ani["tantou_tip"].time = 0f;
                ani.wrapMode = WrapMode.Once;
                ani.Play("tantou_tip");
                Invoke("HideTantouTip", 2.5f);
            }
        }

        /// <summary>
        /// Shows a random line by playing the bubble animation forward from the start, then
        /// schedules its hide for 2.5 s later.
        /// </summary>
        private void RandomTalk()
        {
            var index = UnityEngine.Random.Range(0, tantouTalk.Count);
            tantouTipLabel.text = tantouTalk[index];

            Animation ani = tantouTip.GetComponent<Animation>();
            ani["tantou_tip"].speed = 1f;
            ani["tantou_tip"].time = 0f;
            ani.wrapMode = WrapMode.Once;
            ani.Play("tantou_tip");
            Invoke("HideTantouTip", 2.5f);
        }

        /// <summary>
        /// Plays the same animation backward from its end to close the bubble, then schedules
        /// RandomTalk 5 s later. Together with RandomTalk this loops: 2.5 s shown, then 5 s hidden.
        /// </summary>
        private void HideTantouTip()
        {
            Animation ani = tantouTip.gameObject.GetComponent<Animation>();
            ani["tantou_tip"].speed = -1f;
            ani["tantou_tip"].time = ani["tantou_tip"].length;
            ani.wrapMode = WrapMode.Once;
            ani.Play("tantou_tip");
            Invoke("RandomTalk", 5f);
        }

        /// <summary>
        /// Ignored while avatars are shown, when there are no characters, or while the bubble is
        /// animating. Otherwise the pending RandomTalk is cancelled and a line is shown at once,
        /// restarting the loop from now.
        /// </summary>
        public void OnClickTantou()
        {
            if (isShowAvatar) return;
            var children = tantouGrid.GetChildList();
            if (children.Count <= 0) return;

            Animation ani = tantouTip.gameObject.GetComponent<Animation>();
            if (!ani.isPlaying)
            {
                ani.Stop();
                CancelInvoke("RandomTalk");
                CancelInvoke("HideTantouTip");
                RandomTalk();
            }
        }

        public void GiveUpAward()
        {
        }

        /// <summary>
        /// The item and avatar groups are mutually exclusive, and the effect panel follows the
        /// avatar group.
        /// </summary>
        private void ShowItemGroup()
        {
            positionGrid.itemPositionGroup.SetActive(true);
            positionGrid.avatarPositionGroup.SetActive(false);
            avatarEffectPanel.SetActive(false);
        }

        private void ShowAvatarGroup()
        {
            positionGrid.itemPositionGroup.SetActive(false);
            positionGrid.avatarPositionGroup.SetActive(true);
            avatarEffectPanel.SetActive(true);
        }

        public void ClearItems()
        {
            positionGrid.ClearItems();
        }

        public void ClearAvatars()
        {
            // Avatar effects live in a separate panel, so they must be destroyed there as well as
            // in the grid.
            positionGrid.ClearAvatar();
            NGUITools.DestroyChildren(avatarEffectPanel.transform);
        }

        public void ClearTantouAvatar()
        {
            tantouTip.SetActive(false);
            NGUITools.DestroyChildren(tantouGrid.transform);
        }

        /// <summary>
        /// Hides the characters without destroying them, so ShowTantouAvatar can bring them back.
        /// </summary>
        private void HideTantouAvatar()
        {
            tantouTip.SetActive(false);
            tantouGrid.gameObject.SetActive(false);
        }

        private void ShowTantouAvatar()
        {
            tantouGrid.gameObject.SetActive(true);
        }


        private void ResetMypageData()
        {
            onResetData();
        }

        public void onAnimationTest()
        {
            // Clears avatars and resets the grid so every position is free again before the test
            // animation is requested.
            ClearAvatars();
            positionGrid.ResetGrid();
            onTestAnimation();
        }

        void OnDestroy()
        {
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);
        }
    }
}
