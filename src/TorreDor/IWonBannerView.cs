/*
 * Banner view with a write-only title and a continue event.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface IWonBannerView : IWireableView
    {
        string titleText { set; }

        event Action onContinue;
    }
}
