/*
 * Contract for the mini level result screen: the mini character's data and the avatar animation,
 * with its actions as events.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMiniResultView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action onAvatar;

        void AddAnimation(int avatarID, List<int> items, IAvatarAnimation ani);
        void SetMiniData(string icon, string title, string desc);
    }
}
