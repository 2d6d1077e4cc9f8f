/*
 * Contract for the my page share screen.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageShareView : IWireableView, IMediatableView
    {
    }
}
