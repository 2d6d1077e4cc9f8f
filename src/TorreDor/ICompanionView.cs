/*
 * Contract for the companion HUD element. It raises activate, cancel and skill events, takes a
 * write-only move count, and exposes its CompanionProgressView. Callers drive it with StartRound,
 * Show and Hide, progress and button visibility, a bubble with text, close option, icon and
 * activable flag, state updates, a skill toggle and a combo count.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ICompanionView : IWireableView, IMediatableView
    {
        event Action activateCompanion;
        event Action cancelCompanion;
        event Action activateCompanionSkill;

        int movesCount { set; }


        CompanionProgressView companionProgressView { get; }

        void StartRound();

        void Show();
        void Hide();

        void ShowProgress(bool vis, float progress);
        void ShowButton(bool vis);
        void HideButton();
        void ShowBubble(bool vis, string text, bool isCloseVisible, string iconName, bool isActivable);
        void UpdateState(CompanionState state);

        void SetCompanionSkill(bool visible);
        void SetCombo(int num);
    }
}
