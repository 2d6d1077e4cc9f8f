// Stands in for the parts of StrangeIoC that the game imports but names nothing from: the pool API (only
// IPoolable, which Command implements), mediation and the event dispatcher.
namespace strange.extensions.pool.api
{
    // An object a pool hands out again: Restore() clears it for the next use.
    public interface IPoolable
    {
        bool retain { get; }
        void Restore();
    }
}

namespace strange.extensions.mediation.api
{
    // Files import this namespace without naming any of its types.
    internal static class NamespaceAnchor
    {
    }
}

namespace strange.extensions.mediation.impl
{
    // Files import this namespace without naming any of its types.
    internal static class NamespaceAnchor
    {
    }
}

namespace strange.extensions.dispatcher.eventdispatcher.api
{
    // Files import this namespace without naming any of its types.
    internal static class NamespaceAnchor
    {
    }
}
