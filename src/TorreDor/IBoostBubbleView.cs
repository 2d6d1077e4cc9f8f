/*
 * Contract for the bubble shown for a boost. SetLayout receives the type, whether selections are
 * required, whether it is cancelable or time limited, and a long count; the view raises cancel,
 * accept and time-out events.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IBoostBubbleView : IMediatableView
    {
        event Action cancelBoost;
        event Action acceptBoost;
        event Action onTimeOut;

        void SetLayout(BoostType type, bool requiresSelections, bool isCancelable, bool isTimeLimited, long num);
        bool visible {
            get;
            set;
        }
        /// <summary>
        /// Text and icon are write-only.
        /// </summary>
        string infoBubbleText {
            set;
        }
        string iconName {
            set;
        }
    }
}
