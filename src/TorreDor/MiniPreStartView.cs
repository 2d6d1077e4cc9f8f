/*
 * Fills the pre-level widgets from values that a presenter pushes in through write-only
 * properties, then shows them all in Refresh. Taps on start, cancel, avatar and booster slots pass
 * through LockUI and leave as events, so the presenter decides what happens next. Booster choice
 * is held twice: in each slot controller's toggle and in the selectedBuff id list. SetSkillItem
 * has to run before any taps so that both are reset and the default description is captured.
 * castCoin and castCurrency hold the pending spend as a negative running total, and onUpdateUI
 * tells listeners to read it again.
 */
using calmefen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TorreDor
{
	public class MiniPreStartView : WireableView, IMiniPreStartView
	{
		public CurveLabel levelTitle;
		public UILabel objectivesDescription;
		public ObjectiveCollectionView objectiveIconsRoot;
		public UIButton startButton;
		public UIButton closeButton;

		#region Changed
		public event Action onStart;

		public event Action onCancel;

		public event Action onAvatar;

		public event Action onSwitchAvatar;

		public event Action<int> onDice;

		public event Action onBuyCurrency;

		public event Action onBuyCoin;

		public event Action onUpdateUI;

		/// <summary>
		/// These setters have private getters, so callers can only write them, and the view reads
		/// them in Refresh or in the avatar methods.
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

		/// <summary>
		/// SetSkillItem copies this into defaultItemDesc, which is shown again whenever a booster
		/// is deselected.
		/// </summary>
		public string itemdesc { get; set; }

		private string defaultItemDesc { get; set; }

		public IList<ObjectiveProgress> progress { private get; set; }

		public int coin { get; set; }

		/// <summary>
		/// Goes negative while paid boosters are picked, for example -50 after picking a 50-coin
		/// booster, and returns to 0 when that booster is deselected or when the screen is
		/// cancelled.
		/// </summary>
		public int castCoin { get; set; }

		public int currency { get; set; }

		public int castCurrency { get; set; }

		/// <summary>
		/// The Contains checks before each Add keep the ids unique, in the order they were tapped.
		/// </summary>
		private List<int> _selectedBuff = new List<int>();

		public List<int> selectedBuff { get { return _selectedBuff; } }
		#endregion

		/// <summary>
		/// Unlocks the UI and re-enables both buttons, because OnStart and OnCancel disable them
		/// before they raise their delayed events.
		/// </summary>
		public override void Refresh()
		{
			base.gameObject.SetActive(true);

			UnlockUI();
			EnableButtons(true);

			levelTitle.SetText(titleText);

			objectivesDescription.text = objectivesDescriptionText;

			if (energyAmount < 1)
			{
				SetUseEnergy(false);
			}

			// Icons are rebuilt from the progress list on every Refresh.
			objectiveIconsRoot.InitIcons(progress, false);

			recommendTalk.text = talkText;
		}

		void OnEnable()
		{
			// Clipping stays off for 0.35 seconds after the panel is enabled, and then ResetMask
			// switches the avatar panel back to texture masking.
			AvatarMask.clipping = UIDrawCall.Clipping.None;
			StartCoroutine(DelayInvoke(ResetMask, 0.35f));
		}

		void ResetMask()
		{
			AvatarMask.clipping = UIDrawCall.Clipping.TextureMask;
		}

		public void OnStart()
		{
			// When LockUI returns false the tap is dropped, so the start button can't queue a
			// second start.
			if (!LockUI(3.5f))
			{
				return;
			}


			EnableButtons(false);

			// Invoke finds the method by its name string, so renaming DelayedStartClick stops the
			// start with no compile error.
			Invoke("DelayedStartClick", 0.2f);
		}

		private void DelayedStartClick()
		{
			// onStart and onUpdateUI are called without a null check, so the presenter must
			// subscribe to both before start is tapped.
			onStart();
			onUpdateUI();
		}

		public void OnCancel()
		{
			// The pending spend is cleared before onUpdateUI, so listeners see no coins or
			// currency charged for a cancelled screen.
			castCurrency = 0;
			castCoin = 0;
			onUpdateUI();

			EnableButtons(false);

			StartCoroutine(DelayInvoke(onCancel, 0.2f));
		}

		public void OnEsc()
		{
			OnCancel();
		}

		public void OnShow()
		{
		}

		#region changed button enabled
		private void EnableButtons(bool enabled)
		{
			startButton.isEnabled = enabled;
			closeButton.isEnabled = enabled;
		}
		#endregion

		public void SetStars(int stars)
		{
		}
		public void SetFriendTargetScore(Sprite sprite, string text)
		{
		}
		public void SetStarTarget(int currentStars, string text)
		{
		}
		public void SetNoTarget()
		{
		}

		// hide when using energy
		public void SetUseEnergy(bool useEnergy)
		{
		}

		#region slider
		private void SetReachedStarPosition(float y)
		{
		}

		private void SetTargetText(string text)
		{
		}
		#endregion

		#region avatar update
		public void OnAvatar()
		{
			if (!LockUI(0.1f))
			{
				return;
			}

			if (onAvatar != null)
				onAvatar();
		}
		#endregion

		#region buff item

		/// <summary>
		/// Uses slot index 3, so at least four controllers must be assigned. The slot is selected
		/// only if it isn't selected already.
		/// </summary>
		public void SetBuffItem(Custem_Level_Item itemData)
		{
			var item_find = buffItemController[3];
			item_find.SetBuffInfo(itemData, false);
			if (item_find.isSelected == false)
			{
				ClickBuffItem(item_find.gameObject, true);
			}
		}

		public void OnClickBuffItem(GameObject obj)
		{
			if (!LockUI(0.2f))
			{
				return;
			}
			ClickBuffItem(obj, false);
		}

		public FacebookContainerView facebookContainer { get { return facebookContainerUnity; } }

		public FacebookContainerView facebookContainerUnity;

		public void OnSwitcAvatar()
		{
		}

		/// <summary>
		/// Built from each slot's isSelected flag, so the order follows the slots, unlike the
		/// selectedBuff list, which follows the taps.
		/// </summary>
		public List<int> getSelectedBuff()
		{
			var selectedBuff = new List<int>();
			foreach (var item in buffItemController)
			{
				if (item.isSelected)
				{
					selectedBuff.Add(item.itemData.item_id);
				}
			}
			return selectedBuff;
		}
		/// <summary>
		/// Slots with stock (num &gt; 0) toggle freely. An unstocked slot that is toggled on is
		/// deselected and its cost is refunded. An unstocked slot that is off is bought only if the
		/// cost fits the balance, and otherwise the shop event fires. Slots with no itemData change
		/// nothing, but onUpdateUI still fires.
		/// </summary>
		public void ClickBuffItem(GameObject obj, bool diceResult)
		{
			var itemCom = obj.GetComponent<BuffItemStateController>();
			if (itemCom.itemData != null)
			{
				if (itemCom.itemData.num > 0)
				{
					itemCom.SetBuffToggle();
					if (itemCom.currentToggleState == BuffItemStateController.BuffToggleState.Toggle)
					{
						var itemId = itemCom.itemData.item_id;
						// With 3 in stock the label reads 2 while the slot is selected and 3 again
						// once it is deselected.
						itemCom.num_label.text = (itemCom.itemData.num - 1).ToString();
						if (selectedBuff.Contains(itemId) == false)
						{
							selectedBuff.Add(itemId);
						}
						buffDesc.text = itemCom.itemData.item_desc;
					}
					else
					{
						var itemId = itemCom.itemData.item_id;
						itemCom.num_label.text = itemCom.itemData.num + "";
						if (selectedBuff.Contains(itemId))
						{
							selectedBuff.Remove(itemId);
						}
						buffDesc.text = defaultItemDesc;
					}
				}
				else
				{
					if (itemCom.currentToggleState == BuffItemStateController.BuffToggleState.Toggle)
					{
						itemCom.SetBuffToggle();
						var itemId = itemCom.itemData.item_id;
						if (selectedBuff.Contains(itemId))
						{
							selectedBuff.Remove(itemId);
						}
						// costtype 1 charges premium currency, and any other value charges coins,
						// so this refund goes back to the same total the purchase came from.
						if (itemCom.itemData.costtype == 1)
						{
							castCurrency += itemCom.itemData.item_cost;
						}
						else
						{
							castCoin += itemCom.itemData.item_cost;
						}

						buffDesc.text = defaultItemDesc;
					}
					else
					{
						if (itemCom.itemData.costtype == 1)
						{
							// The cost is checked against currency alone, without castCurrency,
							// and a successful pick lowers castCurrency by the cost.
							if (itemCom.itemData.item_cost <= currency)
							{
								itemCom.SetBuffToggle();
								var itemId = itemCom.itemData.item_id;
								if (selectedBuff.Contains(itemId) == false)
								{
									selectedBuff.Add(itemId);
								}
								castCurrency -= itemCom.itemData.item_cost;


								buffDesc.text = itemCom.itemData.item_desc;
							}
							else
							{
								// The slot is left untouched, so the player can tap again after
								// buying in the shop.
								onBuyCurrency();
							}
						}
						else
						{
							if (itemCom.itemData.item_cost <= coin)
							{
								itemCom.SetBuffToggle();
								var itemId = itemCom.itemData.item_id;
								if (selectedBuff.Contains(itemId) == false)
								{
									selectedBuff.Add(itemId);
								}
								castCoin -= itemCom.itemData.item_cost;

								buffDesc.text = itemCom.itemData.item_desc;
							}
							else
							{
								onBuyCoin();
							}
						}
					}
				}
			}
			onUpdateUI();
		}

		/// <summary>
		/// Highlights the given slot and unhighlights every other slot that has data; empty slots
		/// keep their background.
		/// </summary>
		private void SetItemState(BuffItemStateController selectItem)
		{
			for (int i = 0; i < buffItemController.Length; i++)
			{
				var item = buffItemController[i].GetComponent<BuffItemStateController>();
				if (item.itemData != null)
				{
					if (selectItem == item)
					{
						item.SetBGState(BuffItemStateController.BuffItemBGState.Select);
					}
					else
					{
						item.SetBGState(BuffItemStateController.BuffItemBGState.UnSelect);
					}
				}
			}
		}

		/// <summary>
		/// Fills the slots in order from skillItems, and slots past the end of the list are
		/// emptied. With a null list every slot is emptied, but the toggle state isn't reset.
		/// </summary>
		public void SetSkillItem(List<Custem_Level_Item> skillItems)
		{
			buffDesc.text = itemdesc;
			defaultItemDesc = itemdesc;
			selectedBuff.Clear();
			for (int i = 0; i < buffItemController.Length; i++)
			{
				var item = buffItemController[i];

				item.SetBGState(BuffItemStateController.BuffItemBGState.UnSelect);
				if (skillItems != null)
				{
					var skillItemCount = skillItems.Count;
					if (i < skillItemCount)
					{
						var skillItem = skillItems[i];
						item.SetBuffInfo(skillItem, false);
						item.SetBuffToggle(BuffItemStateController.BuffToggleState.UnToggle);
					}
					else
					{
						item.SetBuffInfo(null, false);
						item.SetBuffToggle(BuffItemStateController.BuffToggleState.UnToggle);
					}
				}
				else
				{
					item.SetBuffInfo(null, false);
				}
			}
		}

		private List<int> GetItemIDs(List<IAvatarItem> items)
		{
			List<int> ids = new List<int>();
			for (int i = 0; i < items.Count; i++)
			{
				IAvatarItem item = items[i];
				ids.Add(item.id);
			}
			return ids;
		}

		/// <summary>
		/// Loads the prefab at Prefabs/Avatar/&lt;id&gt; and returns a new instance, which the
		/// caller then places in the scene.
		/// </summary>
		private GameObject GetAvatarByID(int id)
		{
			var newAvatar = ResourcesEx.LoadResourcesOrLocal("Prefabs/Avatar/" + id) as GameObject;
			return Instantiate(newAvatar);
		}

		private void RemoveOldAnimation(GameObject gameObj)
		{
			// Unity's Destroy takes effect at the end of the frame, so childCount doesn't shrink
			// during this loop and every child is reached.
			for (int i = 0; i < gameObj.transform.childCount; i++)
			{
				Destroy(gameObj.transform.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// Clears the previous avatar instance first, so only one stays under the container.
		/// </summary>
		public void RefreshShowAvatar(ICharacterInfo avatar, List<IAvatarItem> items, int miniID, IAvatarAnimation animation, int totalScoreUp)
		{
			RemoveOldAnimation(avatarShowContainer);
			ChangeAvatarBg(avatar.themeID);
			AddAvatarTo(avatar.id, items, animation, avatarShowContainer.transform, new Vector3(0.7f, 0.7f, 1.0f), miniID);

			// The integer division compares blocks of CHARACTER_NUM_LIMIT consecutive ids, so two
			// avatars in the same block count as matching.
			ShowRecommendAvatar(avatar.id / CharacterConstants.CHARACTER_NUM_LIMIT != avatarID / CharacterConstants.CHARACTER_NUM_LIMIT);
			RefreshTotalScoreUp(totalScoreUp);
		}

		public void RefreshShowAvatarTexture(ICharacterInfo avatar, int totalScoreUp)
		{
			ChangeAvatarBg(avatar.themeID);
			// Loads a texture into currentAvatar in place of the animated prefab, so the
			// container's old children are left alone.
			NGUITools.LoadNGUITexture($"AvatarShadow/{avatar.id}", currentAvatar);

			ShowRecommendAvatar(avatar.id / CharacterConstants.CHARACTER_NUM_LIMIT != avatarID / CharacterConstants.CHARACTER_NUM_LIMIT);
			RefreshTotalScoreUp(totalScoreUp);
		}

		public UIPanel AvatarMask;
		public UITexture currentAvatar;
		public UISprite avatarBg;

		private void ChangeAvatarBg(int themeID)
		{
			avatarBg.spriteName = "avatar_theme_" + themeID;
		}

		private void RefreshTotalScoreUp(int total)
		{
			scoreUp.text = total.ToString();
		}

		private void ShowRecommendAvatar(bool show)
		{
			recommendTalk.text = talkText;
		}

		private void AddAvatarTo(int avatarID, List<IAvatarItem> items, IAvatarAnimation animation, Transform parent, Vector3 scale, int miniID)
		{
			// The item ids and miniID pick the animation layers, which are then handed to the
			// avatar's FrameAnimation.
			List<int> ids = GetItemIDs(items);

			var newAvatar = GetAvatarByID(avatarID);
			FrameAnimation anim = newAvatar.GetComponent<FrameAnimation>();
			Dictionary<int, IAnimationLayer> temp_frameAnimation
			= animation.GetFrameAnimation(ids, miniID);

			anim.SetAnimationLayer(
			temp_frameAnimation
			, 70
			, true);
			// The avatar is reset to the parent's origin at the given scale and named by its id.
			newAvatar.transform.SetParent(parent);
			newAvatar.transform.localPosition = Vector3.zero;
			newAvatar.transform.localScale = scale;
			newAvatar.gameObject.SetActive(true);
			newAvatar.name = avatarID.ToString();
		}

		#endregion

		#region ser the progress
		/// <summary>
		/// states needs at least as many entries as progressitems, and any extra entries are
		/// ignored.
		/// </summary>
		public void SetMiniLevelsProgress(List<int> states)
		{
			for (int i = 0; i < progressitems.Length; i++)
			{
				progressitems[i].SetState(states[i]);
			}
		}
		#endregion

		public void SetAvatatBtn(bool visible)
		{
		}
		public void SetDifficultyLabelActive(bool active)
		{
			panelDifficulty.SetActive(active);
		}

		[UnityEngine.Serialization.FormerlySerializedAs("buffItemController")]
		public BuffItemStateController[] buffItemController;
		public UnityEngine.Sprite defaultImage;

		public UILabel recommendTalk;
		public GameObject avatarShowContainer;
		public GameObject panelDifficulty;

		public UILabel buffDesc;
		// for score up up up
		public UILabel scoreUp;

		// mini level progress
		public MiniCharItem[] progressitems;

		/// <summary>
		/// Without an Animator nothing happens. Both triggers are reset first, so a pending Show or
		/// Hide can't fire after the requested one.
		/// </summary>
		private void TriggerAnimation(string trigger)
		{
			Animator animator = transform.GetComponent<Animator>();
			if (animator == null)
			{
				return;
			}

			animator.ResetTrigger("Hide");
			animator.ResetTrigger("Show");
			animator.SetTrigger(trigger);
		}
	}
}
