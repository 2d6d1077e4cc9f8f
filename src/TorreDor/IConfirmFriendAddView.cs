/*
 * Same shape as the delete-friend dialog, except that its icon is a string rather than a Sprite.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IConfirmFriendAddView : IWireableView, IMediatableView
    {
        event Action OnClose;
        event Action OnConfirm;
        string descStr { get; set; }
        string icon { get; set; }

        void ShowMessage();
        void HideMessage();
    }
}
