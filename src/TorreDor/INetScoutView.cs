/*
 * Contract for the network state overlay: waiting, network error with its text, kicked out,
 * maintenance, or nothing shown.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface INetScoutView : IMediatableView
    {
        void ShowWait();
        void ShowNetError(string errorText);
        void ShowKickOut();
        void ShowMaintain();
        void HideAll();
    }
}
