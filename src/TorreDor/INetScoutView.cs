/*
 * Contract for the network state overlay: waiting, network error with its text, kicked out,
 * maintenance, or nothing shown; the error's retry and restart buttons.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface INetScoutView : IMediatableView
    {
        event System.Action onRetry;
        event System.Action onRestart;

        void ShowWait();
        void ShowNetError(string errorText);
        void ShowKickOut();
        void ShowMaintain();
        void HideAll();
    }
}
