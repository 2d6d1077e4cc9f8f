/*
 * The screen of the newcomers' activity; onClose is the close button.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface INewBieActivityView : IWireableView, IMediatableView
    {
        event Action onClose;
    }
}
