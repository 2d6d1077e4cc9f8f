/*
 * Contract for the view that holds the game; its mediator follows the UI flow with it.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IGameContainerView : IMediatableView
    {
    }
}
