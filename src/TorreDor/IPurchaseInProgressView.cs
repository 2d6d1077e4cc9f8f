/*
 * In-progress purchase view whose only own member is a write-only info string.
 */
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPurchaseInProgressView : IWireableView, IMediatableView
    {
        string infoText { set; }
    }
}
