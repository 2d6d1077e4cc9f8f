/*
 * Renders one event-shop entry from an IEventShopItem. Init casts the item's shopItemState to the
 * enum, and SetState switches the close, open and sold-out nodes and the buttons to match. For the
 * non-closed states SetState passes the same data on to SetData, which fills the labels and picks
 * the image: an atlas sprite, a texture chosen by reward type, or a Spine avatar that
 * AddAvatarMaxTo builds under DynRoot. EventShopView reports the eventshopId kept here when the
 * entry is selected.
 */
using System;
using Spine.Unity;
using UnityEngine;
using calmefen;

namespace TorreDor
{
	public class EventShopItemView : MonoBehaviour
	{
		/// <summary>
		/// Set only when Init receives non-null data.
		/// </summary>
		public int eventshopId;
        public string itemDescritpion;
        public UILabel nameLabel;
        public UILabel priceLabel;
        public UISprite itemSprite;
        public UITexture rewardTexture;
        public UIWidget openSprite;
        public UIButton buyBtn;
		public GameObject prepareBtn;
        public GameObject closeNode;
        public GameObject openNode;
        public GameObject soldOutNode;
        public UILabel numLabel;
        public UITexture currencyIcon;
        public UILabel openDateLabel;
        public GameObject newTips;
        public Transform DynRoot;

        /// <summary>
        /// A null item shows only the closed node and leaves eventshopId and the currency icon
        /// unchanged.
        /// </summary>
        public void Init(IEventShopItem itemData)
        {
			if (itemData == null)
            {
                SetState(EventShopItem.Shop_Item_State.Close, null);
                return;
            }

			eventshopId = itemData.id;
			SetState((EventShopItem.Shop_Item_State)itemData.shopItemState, itemData);
			Texture2D icon = ResourcesEx.LoadResourcesOrLocal<Texture2D>("Materials/event_huobi/" + itemData.currencyIcon);
            currencyIcon.mainTexture = icon;

        }

        /// <summary>
        /// Only Close may take null data, because it never calls SetData; the other handled states
        /// pass data to SetData, which reads it without checking. Close leaves prepareBtn and
        /// buyBtn as they were, and unlisted states change nothing.
        /// </summary>
        void SetState(EventShopItem.Shop_Item_State state, IEventShopItem data)
        {
			switch(state)
            {
				case EventShopItem.Shop_Item_State.Close:
					{
						closeNode.SetActive(true);
						openNode.SetActive(false);
						soldOutNode.SetActive(false);
					}
					break;
				case EventShopItem.Shop_Item_State.Preparing:
					{
						prepareBtn.SetActive(true);
						buyBtn.gameObject.SetActive(false);
						closeNode.SetActive(false);
						openNode.SetActive(true);
						openSprite.alpha = 1.0f;
						soldOutNode.SetActive(false);
						SetData(data);
					}
					break;
				case EventShopItem.Shop_Item_State.Open:
					{
						prepareBtn.SetActive(false);
						buyBtn.gameObject.SetActive(true);
						buyBtn.isEnabled = true;
						closeNode.SetActive(false);
						openNode.SetActive(true);
						openSprite.alpha = 1.0f;
						soldOutNode.SetActive(false);
						SetData(data);
					}
					break;
				case EventShopItem.Shop_Item_State.SoldOut:
					{
						prepareBtn.SetActive(false);
						buyBtn.gameObject.SetActive(false);
						buyBtn.isEnabled = false;
						closeNode.SetActive(false);
						openNode.SetActive(true);
						// Sold-out entries stay visible, dimmed to 60% alpha, beside the sold-out
						// node.
						openSprite.alpha = 0.6f;
						soldOutNode.SetActive(true);
						SetData(data);
					}
					break;
				default:
					break;
            }
        }

		private void SetData(IEventShopItem data)
        {
			itemDescritpion = data.itemDescritpion;
            nameLabel.text = data.name;
            priceLabel.text = data.price.ToString();
			// Icons named DynHead_<number> become an animated avatar, and the name needs an
			// underscore for index [1]. For example, DynHead_20015 parses to 20015, and 20015 %
			// 10000 = 15 loads DHead_15. A number that fails to parse, or is zero, falls back to
			// 1.
			if (data.item_icon.StartsWith("DynHead"))
			{
                NGUITools.DestroyChildren(DynRoot);
                var id = data.item_icon.Split(new char[] { '_' })[1];
                int _;
                Int32.TryParse(id, out _);
				if(_==0)
				{
					_ = 1;
				}
                AddAvatarMaxTo(_ % 10000, DynRoot);
                itemSprite.enabled = false;
            }
			else
			{
				itemSprite.spriteName = data.item_icon;
			}

            // If the atlas has the sprite, the texture is cleared so only one image shows.
            // Otherwise the sprite name is cleared and a texture is loaded, unless the icon is a
            // DynHead avatar: reward types 0 and 3 load from mail_texture, all others from
            // eventshop_icon.
            if (HasSprite(data.item_icon))
			{
                itemSprite.spriteName = data.item_icon;
                rewardTexture.mainTexture = null;
            }
            else
			{
				itemSprite.spriteName = "";
				var item_icon = data.item_icon;
				if(item_icon.StartsWith("DynHead"))
				{
					NGUITools.DestroyChildren(DynRoot);
					var id = data.item_icon.Split(new char[] { '_' })[1];
					int _;
					Int32.TryParse(id, out _);
					if (_ == 0)
					{
						_ = 1;
					}
					AddAvatarMaxTo(_ % 10000, DynRoot);
					itemSprite.enabled = false;
				}
                else if(data.rewardType ==0 || 3 == data.rewardType)
                {
                    
                    rewardTexture.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/" + data.item_icon);
                }
                else
                {                
                    rewardTexture.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("eventshop_icon/" + data.item_icon);
                }
            }
            // The count label shows only when buyTimes exceeds times by more than one. For
            // example, 5 and 3 show it, while 4 and 3 hide it. Its text is set either way.
            if (data.buyTimes- data.times > 1)
            {
                numLabel.gameObject.SetActive(true);
            }
            else
            {
               numLabel.gameObject.SetActive(false);
            }
            numLabel.text = data.showLeftTimes;
            // A raw state of 0 puts the month/day hour:minute opening date above the localized
            // pre-open text.
            if (data.shopItemState == 0)
            {
                var timeStamp = string.Format("{0:MM/dd HH:mm}", data.openDate);
                var tipString = ModelInstance.Instance.localizationService.GetText("EventShop_Item_PreOpen");
                string preTime = timeStamp + "\n" + tipString;
                openDateLabel.text = preTime;
            }
            if(data.isNew)
            {
                newTips.SetActive(true);
            }
            else
            {
               newTips.SetActive(false);
            }
        }

        bool HasSprite(string spriteName)
        {
            if(itemSprite.atlas.GetSprite(spriteName) != null)
            {
               return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Instantiates the DHead prefab under parent at zero position and unit scale, named by the
        /// id. It then sets the skeleton's A to 0, draws it on the HUD sorting layer at order 12
        /// and loops icon_animation. Any exception there is logged, and the object stays in place.
        /// </summary>
        void AddAvatarMaxTo(int head_id, Transform parent)
        {
            string path = "Prefabs/DHead/DHead_" + head_id.ToString();

            GameObject role = UnityEngine.Object.Instantiate(ResourcesEx.LoadResourcesOrLocal(path) as GameObject);
            role.transform.SetParent(parent);
            role.transform.localPosition = Vector3.zero;
            role.transform.localScale = Vector3.one;
            role.gameObject.SetActive(true);
            role.name = head_id.ToString();
            try
            {
                SkeletonAnimation localSkeletonAnimation = role.GetComponent<SkeletonAnimation>();
                var _mat = localSkeletonAnimation.skeleton;
                _mat.A = 0f;
                var rs = role.GetComponent<MeshRenderer>();
                rs.sortingLayerName = "HUD";
                rs.sortingOrder = 12;
                localSkeletonAnimation.state.SetAnimation(0, "icon_animation", true);
            }
            catch (Exception)
            {
                Log.Error("DynHead spine animation " + path, "");
            }
        }

        private void OnDestroy()
        {
        }
	}
}
