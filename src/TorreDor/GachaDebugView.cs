/*
 * Exposes debug gacha settings and raises onGacha for them. The event fires only when a theme and
 * a positive number of draws are set.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class GachaDebugView : MediatableView, IGachaDebugView
    {
        public event Action onGacha;

        public int themeID { get; set; }

        public int newItemPoint { get; set; }
        public int oldItemPoint { get; set; }
        public int gachaTimes { get; set; }

        public void OnGacha()
        {
            // A theme ID or draw count of zero or less makes the call do nothing.
            if (themeID > 0 && gachaTimes > 0)
            {
                onGacha();
            }
        }
    }
}
