/*
 * Score rank view that shows players from a long-keyed PlayerScore dictionary with a flag for NPC
 * scores, and settable user head and name strings. It has a pop-in call with a delay that defaults
 * to 0. OnDelete is paired with the OnDeleteDone event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IScoreRankView : IWireableView, IMediatableView
    {
        string userHead { get; set; }
        string userName { get; set; }
        event Action onLoginFacebook;
        
        void ShowFBBt(bool show);

         void OnPopIn(float delay = 0f);

        void RefreshPlayerRank(IDictionary<long, PlayerScore> players, IImageCachingService imageCaching, bool isNPCScore);

        void OnDelete();
        event Action OnDeleteDone;
    }
}
