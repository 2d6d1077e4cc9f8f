/*
 * Head picker filled from a HeadData list with an image cache. It holds the user's current head id
 * and an audio service, and raises onConfirm with an int or onClose.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ISelectHeadView : IWireableView,IMediatableView
    {
        event Action onClose;
        event Action<int> onConfirm;
        string askText { set; }
        string selectAllText { set; }
        /// <summary>
        /// Can be read as well as written, unlike the write-only text setters above.
        /// </summary>
        int userHeadID { get; set; }
        IAudioService audioService { get; set; }

        void InitHeads(List<HeadData> heads, IImageCachingService imageCache);

        void OnEsc();
    }
}
