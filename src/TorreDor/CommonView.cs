/*
 * The common confirm popup used by many screens: a title, a description, a confirm and a cancel
 * button with their texts, an optional icon (item, shop or collect icon with a count), an optional
 * picture, and for the received-rewards layout (ModalType.ShopDunkaResource) the list of rewards.
 * The mediator sets the texts from the confirm context before showing; Refresh shows the parts that
 * were set. The button handlers raise OnConfirm and OnClose; TriggerAnimation plays the popup's
 * Show/Hide animation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TorreDor
{
    /// <summary>
    /// The text setters write their labels at once, but the icon, count, state, picture and rewards
    /// properties are only stored and take effect when Refresh runs, so the mediator must set them
    /// before Refresh.
    /// </summary>
    public class CommonView : WireableView, ICommonView
    {
        public event Action OnClose;
        public event Action OnConfirm;

        public UILabel titleLabel;
        public UILabel descLabel;
        public UILabel confirmLabel;
        public UILabel cancelLabel;
        public GameObject confirmButton;
        public GameObject cancelButton;
        public GameObject closeButton;

        public GameObject iconGroup;
        public UISprite iconSprite;
        public UISprite shopIconSprite;
        public UISprite collectIconSprite;
        public UILabel numLabel;

        public UITexture imageTexture;

        public GameObject rewardsGroup;
        public UILabel rewardsLabel;

        /// <summary>
        /// The message shown by ShowMessage over the popup.
        /// </summary>
        public GameObject messageGroup;

        /// <summary>
        /// The animator is optional, and TriggerAnimation does nothing while it is unassigned.
        /// </summary>
        public Animator animator;

        private const string TRIGGER_HIDE = "Hide";
        private const string TRIGGER_SHOW = "Show";

        public string confirmStr
        {
            set
            {
                confirmLabel.text = value;
            }
        }

        /// <summary>
        /// The cancel button shows only with a text.
        /// </summary>
        public string cancelStr
        {
            set
            {
                cancelLabel.text = value;
                NGUITools.SetActive(cancelButton, !string.IsNullOrEmpty(value));
            }
        }

        public string descStr
        {
            set
            {
                descLabel.text = value;
            }
        }

        public string titleStr
        {
            set
            {
                titleLabel.text = value;
            }
        }

        public string iconStr { get; set; }
        public string shopIconStr { get; set; }
        public string collectIconStr { get; set; }
        /// <summary>
        /// Refresh leaves the count label empty for counts of 0 or less.
        /// </summary>
        public int num { get; set; }
        /// <summary>
        /// Refresh compares this with ModalType.ShopDunkaResource to decide whether to show the
        /// rewards list.
        /// </summary>
        public int state { get; set; }
        public string imageTextureName { get; set; }
        /// <summary>
        /// These are reward names mapped to counts, read only by Refresh and only in the
        /// ShopDunkaResource layout.
        /// </summary>
        public Dictionary<string, int> receiveAllMailIcons { get; set; }

        public override void Refresh()
        {
            // Refresh starts with the message hidden, so a message shown before does not carry
            // over to the next showing.
            NGUITools.SetActive(messageGroup, false);
            ShowIcon(iconSprite, iconStr);
            ShowIcon(shopIconSprite, shopIconStr);
            ShowIcon(collectIconSprite, collectIconStr);
            // The group shows when any of the three names is set; with only shopIconStr set, the
            // group shows with just the shop sprite.
            bool hasIcon = !string.IsNullOrEmpty(iconStr) || !string.IsNullOrEmpty(shopIconStr)
                || !string.IsNullOrEmpty(collectIconStr);
            NGUITools.SetActive(iconGroup, hasIcon);
            // For example, num 3 gives "x3", and 0 gives an empty label.
            numLabel.text = num > 0 ? "x" + num : "";

            if (!string.IsNullOrEmpty(imageTextureName))
            {
                // The texture is loaded by name on every Refresh that has a name set.
                NGUITools.LoadNGUITexture(imageTextureName, imageTexture);
                NGUITools.SetActive(imageTexture.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(imageTexture.gameObject, false);
            }

            // Both conditions are needed, so a null dictionary in that layout keeps the group
            // hidden and leaves the label unchanged.
            bool showRewards = state == ModalType.ShopDunkaResource && receiveAllMailIcons != null;
            NGUITools.SetActive(rewardsGroup, showRewards);
            if (showRewards)
            {
                StringBuilder text = new StringBuilder();
                foreach (KeyValuePair<string, int> pair in receiveAllMailIcons)
                {
                    // A newline goes between entries but not before the first; for example,
                    // {gem:5, coin:2} gives "gem x5" and "coin x2" on two lines, in the
                    // dictionary's enumeration order.
                    if (text.Length > 0)
                    {
                        text.Append('\n');
                    }
                    text.Append(pair.Key).Append(" x").Append(pair.Value);
                }
                rewardsLabel.text = text.ToString();
            }
            // Every Refresh ends by playing the Show animation.
            TriggerAnimation(TRIGGER_SHOW);
        }

        private static void ShowIcon(UISprite sprite, string spriteName)
        {
            bool visible = !string.IsNullOrEmpty(spriteName);
            if (visible)
            {
                // An empty name leaves the old sprite name in place and only hides the sprite.
                sprite.spriteName = spriteName;
            }
            NGUITools.SetActive(sprite.gameObject, visible);
        }

        public void ShowMessage()
        {
            NGUITools.SetActive(messageGroup, true);
        }

        public void HideMessage()
        {
            NGUITools.SetActive(messageGroup, false);
        }

        public void SetCloseBtn(bool visible)
        {
            NGUITools.SetActive(closeButton, visible);
        }

        public void TriggerAnimation(string state)
        {
            if (animator == null)
            {
                return;
            }
            // Both triggers are reset first, so a trigger that was set earlier and not yet
            // consumed cannot fire after the new one; only the requested trigger stays set.
            animator.ResetTrigger(TRIGGER_HIDE);
            animator.ResetTrigger(TRIGGER_SHOW);
            animator.SetTrigger(state);
        }

        public void OnConfirmClick()
        {
            // LockUI is checked before the null test, so it is called even when no one is
            // subscribed.
            if (LockUI() && OnConfirm != null)
            {
                OnConfirm();
            }
        }

        public void OnCloseClick()
        {
            if (LockUI() && OnClose != null)
            {
                OnClose();
            }
        }
    }
}
