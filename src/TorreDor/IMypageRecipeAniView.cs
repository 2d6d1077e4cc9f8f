/*
 * Contract for the my page recipe animation screen: it plays an avatar animation with its items.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageRecipeAniView : IWireableView, IMediatableView
    {
        event Action onCancel;

        void AddAnimation(int avatarID, List<int> items, IAvatarAnimation ani);
    }
}
