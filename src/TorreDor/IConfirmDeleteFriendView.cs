/*
 * Contract for the delete-friend confirmation: description text and a Sprite icon, show and hide
 * methods, and close and confirm events.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface IConfirmDeleteFriendView : IWireableView, IMediatableView
    {
        event Action OnClose;
        event Action OnConfirm;
        string descStr { get; set; }
        Sprite icon { get; set; }
        void ShowMessage();
        void HideMessage();
    }
}
