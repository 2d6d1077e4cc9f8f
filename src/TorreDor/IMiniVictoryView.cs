/*
 * Contract for the mini level victory screen: score, stars, awards, progress and what comes next,
 * with its buttons and sounds as events.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    /// <summary>
    /// Contract for the mini level victory screen: a mediator fills in the title, score, stars,
    /// awards, level progress and the next corner and avatar, and reacts to its next, retry, quit
    /// and mini quit buttons and to its requests to play the victory and star sounds.
    /// </summary>
    public interface IMiniVictoryView : IWireableView, IMediatableView
    {
        event Action onNext;
        event Action onRetry;
        event Action onQuit;
        event Action playVictorySound;
        event Action<int> playStarAudio;
        event Action onMiniQuit;

        string titleText { set; }
        /// <summary>
        /// The only member here that can be read back as well as set.
        /// </summary>
        int currentFightAvatar { get; set; }

        void SetAward(int coin, int coinEx, int energy, int avatarID);
        void SetStars(int value, bool animate);
        void SetHappinessScore(int happinessScore, string thousandsSeparator);
        void SetScore(int value, string prefixText, string thousandsSeparator, bool animate, int stars);
        void SetRefillBadge(bool visible);
        void SetShareButton(bool visible);
        void SetStr(String title_str, String desc);
        void InitIcons(IList<ObjectiveProgress> progress);
        void SetMiniLevelsProgress(List<int> states);
        void SetLevelNum(int maxLevel, int currLevel, List<int> checkList);
        void SetNextCorner(string pic, string desc, float progress);
        void SetNextAvatar(string pic, string desc);
    }
}
