/*
 * The popup that asks before a friend is added: the text and icon the confirm context holds,
 * confirm and close buttons, and a message line the mediator can show over it.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class ConfirmFriendAddView : WireableView, IConfirmFriendAddView
    {
        public event Action OnClose;
        public event Action OnConfirm;

        public UILabel descLabel;
        public UISprite iconSprite;
        public GameObject messageGroup;

        public string descStr { get; set; }

        public string icon { get; set; }

        public override void Refresh()
        {
            descLabel.text = descStr;
            iconSprite.spriteName = icon;
            NGUITools.SetActive(messageGroup, false);
        }

        public void ShowMessage()
        {
            NGUITools.SetActive(messageGroup, true);
        }

        public void HideMessage()
        {
            NGUITools.SetActive(messageGroup, false);
        }

        public void OnConfirmClick()
        {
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
