/*
 * A view that lives inside a container view and is shown and hidden with it; a container lists
 * them in subviews.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IManagedSubview : IMediatableView
    {
    }
}
