/*
 * Contract for the my page share screen.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageShareView : IWireableView, IMediatableView
    {
        event System.Action onCancel, onLine, onTwitter, onFacebook;
    }
}
