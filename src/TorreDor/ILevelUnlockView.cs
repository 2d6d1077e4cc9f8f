/*
 * Contract for the level unlock screen.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ILevelUnlockView : IWireableView, IMediatableView
    {
        event System.Action onCancel;
    }
}
