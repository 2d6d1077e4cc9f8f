/*
 * Contract for the mini level screen: the mini characters' progress and animation states, the
 * avatar shown, the skills, the labels and the start button, with its actions as events.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMiniLevelView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action onStartMiniGame;
        event Action onAvatar;
        event Action<int> onClickMiniChar;

        void OnEsc();
        void OnShow();
        void SetLevelsProgress(List<int> states);
        void SetStartBtnState(bool value);
        void RefreshSkill(ISkill nakedSkill, ISkill miniSkill, bool isGotMini);
        void RefreshMiniAniState(int miniID, int state);
        void SetLabels(string subTitle, string miniReward);
        void RefreshShowAvatar(ICharacterInfo avatar, IAvatarAnimation animationt);
    }
}
