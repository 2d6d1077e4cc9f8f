/*
 * Contract for the companion prefill panel. It answers Facebook state changes with a bool, adds
 * helper photos by index or resets them, and sets content visibility from login state and
 * precharge availability. It exposes a subview, a locked-content GameObject, a fake friend sprite
 * and a settable prefill percentage, and callers assign onShow and onAskFriend.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface ICompanionPrefillView : IMediatableView
    {
        IMediatableView subView { get; }

        bool FacebookStatusChanged(FacebookState state);
        void AddHelper(int index, Sprite photo);
        void ResetHelpers();

        void RefreshContentVisbility(bool isLoggedIn, bool prechargeAvailableForThisLevel);
        GameObject lockedInContent { get; }

        float prefillPercentage { get; set; }

        Action onShow { get; set; }
        Action onAskFriend { get; set; }

        string notAvailableText { set; }
        string availableText { set; }

        UISprite fakeFriend { get; }
    }
}
