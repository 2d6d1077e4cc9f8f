/*
 * The popup that asks before a friend is deleted from the ranking: the question with the friend's
 * picture, confirm and close buttons, and a message line the mediator can show over it.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class ConfirmDeleteFriendView : WireableView, IConfirmDeleteFriendView
    {
        public event Action OnClose;
        public event Action OnConfirm;

        public UILabel descLabel;
        public UI2DSprite picture;
        public GameObject messageGroup;

        public string descStr { get; set; }

        public Sprite icon { get; set; }

        public override void Refresh()
        {
            descLabel.text = descStr;
            picture.sprite2D = icon;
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
