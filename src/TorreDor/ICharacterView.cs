/*
 * Contract for the animated character view. Callers set its position with a delay and a completion
 * callback, and set expressions per CharacterState with an optional once flag. RefreshAvatar
 * rebuilds it from an ICharacterInfo, item ids, a mini id and an IAvatarAnimation. Companion
 * animation takes the same inputs plus a loop flag, and DeleteAnimation is separate.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using Alsanor.Utils;


namespace TorreDor
{
    public interface ICharacterView : IWireableView, IMediatableView
    {
        event Action PlayDefaultAnimation;
        void SetCharacterPosition(CharacterPosition position, float delay, Action callback);
        void SetCharacterExpression(CharacterState state, bool once = false);
        void SetCompanionChargePosition(CharacterState state);
        void RefreshAvatar(ICharacterInfo avatar,List<int> items,int miniID,IAvatarAnimation animation);
        void SetCompanionAnimation(List<int> gotItems,int miniID,IAvatarAnimation animation,bool isLoop);
        void DeleteAnimation();

        bool isFullSet { get; set; }
        int avatarID { get; set; }
    }
}
