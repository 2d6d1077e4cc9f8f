/*
 * Contract for the defeat dialog. Title, bubble, button and tip texts are write-only, and there is
 * an avatar index. Event coins are set by visibility, amount and sprite name; retry and quit
 * arrive as events, and OnEsc is callable.
 */
using System;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IDefeatView : IWireableView, IMediatableView
    {
        event Action onRetry;
        event Action onQuit;

        string titleText { set; }
        string bubbleText { set; }
        string buttonText { set; }

        string defeatTip { set; }
        /// <summary>
        /// -1隐藏，其他显示对应头像
        /// </summary>
        int avatar_index { get; set; }

        void SetEventCoin(bool isVisible,int num, string spriteName);
        void OnEsc();
    }
}
