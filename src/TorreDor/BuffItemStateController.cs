/*
 * Fills one boost slot from a Custem_Level_Item and tracks whether it is selected. SetBuffInfo is
 * the entry point: it hides the discount widgets, then opens or closes the slot through
 * SetOpenState and fills in the icon and either the count or the price. Selection goes through
 * SetBuffToggle, which records the toggle state and passes it to SetBGState. SetBGState does
 * nothing while the slot is closed, so a slot must be filled before a selection can show. Closing
 * leaves currentBGState and currentToggleState as they were, so on reopening buff_label follows
 * the earlier selection.
 */
using UnityEngine;


namespace TorreDor
{
    public class BuffItemStateController : MonoBehaviour
    {
        public enum BuffItemState
        { Yes, No }

        public enum BuffToggleState
        { Toggle, UnToggle }

        public enum BuffItemBGState
        { Select, UnSelect }

        public enum BuffOpenState
        { Open, Close }

        /// <summary>
        /// Starts as Close, so SetBGState ignores every call until SetOpenState(Open) has run.
        /// </summary>
        private BuffOpenState currentOpenState = BuffOpenState.Close;

        private BuffItemBGState currentBGState = BuffItemBGState.UnSelect;

        private BuffItemState currentItemState = BuffItemState.No;
        /// <summary>
        /// The no-argument SetBuffToggle flips the slot based on this value.
        /// </summary>
        public BuffToggleState currentToggleState = BuffToggleState.UnToggle;

        public BoxCollider bc;
        public GameObject select_tip;
        public UISprite bg_select;
        public UISprite bg_unselect;
        public GameObject buff_label;
        public UILabel num_label;
        public GameObject buy;
        public UILabel cost;
        public UISprite noBuff;
        public UISprite icon;
        public UISprite priceIcon;
        public UILabel discountCost;
        public GameObject discountNode;

        public GameObject newMark;

        /// <summary>
        /// 标记是否属于骰子道具的栏位
        /// </summary>
        public bool isDiceItem = false;

        /// <summary>
        /// item 数据
        /// </summary>
        [HideInInspector]
        public Custem_Level_Item itemData;

        /// <summary>
        /// True only after SetBGState(Select) ran on an open slot, and closing the slot does not
        /// clear it.
        /// </summary>
        [HideInInspector]
        public bool isSelected
        {
            get { return this.currentBGState == BuffItemBGState.Select; }
        }

        /// <summary>
        /// Open shows the icon and count label and hides buff_label when the slot is already
        /// selected. Close also sets the item state to No and hides both background sprites and
        /// select_tip, so a closed slot shows only noBuff.
        /// </summary>
        public void SetOpenState(BuffOpenState open)
        {
            this.currentOpenState = open;

            if (open == BuffOpenState.Open)
            {
                noBuff.gameObject.SetActive(false);
                num_label.gameObject.SetActive(true);
                icon.gameObject.SetActive(true);
                buff_label.gameObject.SetActive(!isSelected);
            }
            else if (open == BuffOpenState.Close)
            {
                this.currentItemState = BuffItemState.No;
                noBuff.gameObject.SetActive(true);
                num_label.gameObject.SetActive(false);
                icon.gameObject.SetActive(false);
                buff_label.gameObject.SetActive(false);
                bg_select.gameObject.SetActive(false);
                select_tip.gameObject.SetActive(false);
                bg_unselect.gameObject.SetActive(false);
            }
        }

        public void SetBGState(BuffItemBGState bgState)
        {
            // While the slot is closed, neither the backgrounds nor currentBGState change, so a
            // selection asked for on an empty slot is dropped.
            if (this.currentOpenState == BuffOpenState.Close)
                return;

            switch (bgState)
            {
                case BuffItemBGState.Select:
                    buff_label.SetActive(false);
                    bg_select.gameObject.SetActive(true);
                    select_tip.gameObject.SetActive(true);
                    bg_unselect.gameObject.SetActive(false);
                    this.currentBGState = bgState;
                    break;
                case BuffItemBGState.UnSelect:
                    bg_select.gameObject.SetActive(false);
                    select_tip.gameObject.SetActive(false);
                    bg_unselect.gameObject.SetActive(true);
                    // Always true here, since the guard above returns on Close.
                    buff_label.SetActive(this.currentOpenState == BuffOpenState.Open);
                    this.currentBGState = bgState;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both cases only store the value, and any other value leaves the state unchanged.
        /// </summary>
        public void SetBuffItemState(BuffItemState itemState)
        {
            switch (itemState)
            {
                case BuffItemState.Yes:
                    this.currentItemState = itemState;
                    break;
                case BuffItemState.No:
                    this.currentItemState = itemState;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The toggle state is recorded even when SetBGState drops the change on a closed slot, so
        /// the two states can differ.
        /// </summary>
        public void SetBuffToggle(BuffToggleState toggleState)
        {
            switch (toggleState)
            {
                case BuffToggleState.Toggle:
                    this.currentToggleState = toggleState;
                    this.SetBGState(BuffItemBGState.Select);
                    break;
                case BuffToggleState.UnToggle:
                    this.currentToggleState = toggleState;
                    this.SetBGState(BuffItemBGState.UnSelect);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Flips between the two states, for example UnToggle becomes Toggle and the background
        /// switches to Select.
        /// </summary>
        public void SetBuffToggle()
        {
            if (this.currentToggleState == BuffToggleState.Toggle)
            {
                this.SetBuffToggle(BuffToggleState.UnToggle);
            }
            else
            {
                this.SetBuffToggle(BuffToggleState.Toggle);
            }
        }

        /// <summary>
        /// The discount widgets are hidden first so that a badge from a previous item does not
        /// remain. Null data closes the slot and hides newMark.
        /// </summary>
        public void SetBuffInfo(Custem_Level_Item buffData, bool isNew = false)
        {
            if (this.discountCost != null)
                this.discountCost.gameObject.SetActive(false);

            if (this.discountNode != null)
                this.discountNode.SetActive(false);

            // 传空，设置空的按钮格子
            this.itemData = buffData;
            if (buffData == null)
            {
                this.SetOpenState(BuffOpenState.Close);
                if (this.newMark != null)
                {
                    this.newMark.SetActive(false);
                }
                return;
            }

            // 传数据，设置道具格子
            this.SetOpenState(BuffOpenState.Open);
            // 道具数量大于0，代表拥有道具
            if (buffData.num > 0)
            {
                // An owned item (num > 0), for example num 3, shows "x3", hides the buy panel and
                // clears the cost text.
                this.icon.spriteName = buffData.item_icon;
                this.currentItemState = BuffItemState.Yes;
                this.buy.gameObject.SetActive(false);
                this.num_label.text = "x" + buffData.num;
                this.cost.text = "";
            } else
            {
                // A costtype of 1 picks "hud_d_icon", and any other value picks "hud_c_icon".
                if (buffData.costtype == 1)
                {
                    priceIcon.spriteName = "hud_d_icon";
                } else
                {
                    priceIcon.spriteName = "hud_c_icon";
                }
                
                this.currentItemState = BuffItemState.No;
                this.icon.spriteName = buffData.item_icon;
                this.num_label.text = "";
                this.buy.gameObject.SetActive(true);
                // An item_cost of 0 shows "Free" instead of a number.
                if (buffData.item_cost == 0)
                {
                    this.cost.text = "Free";
                }
                else
                {
                    this.cost.text = buffData.item_cost.ToString();
                }

                if (this.discountCost != null)
                {
                    // The badge shows only for a discounted item with a nonzero price, for example
                    // a rate of 20 gives "20%OFF". The text is still set when item_cost is 0, but
                    // it stays hidden.
                    this.discountCost.gameObject.SetActive(buffData.IsDiscount && buffData.item_cost != 0);
                    if (buffData.IsDiscount)
                    {
                        this.discountCost.text = buffData.item_cost_discount_rate + "%OFF";
                    }
                }

                if (this.discountNode != null)
                {
                    this.discountNode.SetActive(buffData.IsDiscount && buffData.item_cost != 0);
                }
            }

            // Reached only for non-null data, and isNew defaults to false.
            if (this.newMark != null)
            {
                this.newMark.SetActive(isNew);
            }
        }
    }
}
