/*
 * Contract for the map-change transition: StartAnim takes a max level and event node settings, and
 * callers assign onFadeInDone and onFadeOutDone actions.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IChangeMapView : IWireableView, IMediatableView
    {
        Action onFadeInDone { get; set; }
        Action onFadeOutDone { get; set; }

        void OnDelete();
        void StartAnim(int maxLevel, bool eventNodeVisible, int eventMapID);
        void updateLoadingBackgound();
    }
}
