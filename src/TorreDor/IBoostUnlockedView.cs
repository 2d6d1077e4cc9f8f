/*
 * Contract for the boost-unlocked dialog: write-only title, subtitle, info, button text and icon
 * index, with onContinue as its only event.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IBoostUnlockedView : IWireableView, IMediatableView
    {
        event Action onContinue;

        string title { set; }
        string subtitle { set; }
        string info { set; }
        string buttonText { set; }
        int infoIconIndex { set; }
    }
}
