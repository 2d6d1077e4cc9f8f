/*
 * Declares UI animations that a mediator triggers; only OnClose and onFlyItemDone report back, and
 * the latter passes an int. PlayRoundObjectiveAndItems takes two pairs of lists, itemNames with
 * itemIDs and serialIds with serialItemNames, and nothing here ties their lengths together.
 */
using System;
using Entitas;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor {
    public interface IUIAnimation : IMediatableView
    {
        event Action OnClose;
        event Action<int> onFlyItemDone;
        void PlayStageStarFlyAni(int starNum);
        void PlayAppHeartFlyAni();
        void FlyBarnner();
        void Reset();
        void PlayRoundObjectiveAndItems(IList<ObjectiveProgress> progress, List<string> itemNames, List<int> itemIDs, ILevel level, IBuffDic buffDic, List<int> serialIds, List<string> serialItemNames);
        void PlaySkillAnimation( string animationName);
        void PlayCompanionSkillHead();
        void SetAvatarHead(string avatarID);
    }
}
