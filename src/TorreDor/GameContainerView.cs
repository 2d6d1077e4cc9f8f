/*
 * Empty mediatable view that gives the game container something to mediate.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class GameContainerView : MediatableView, IGameContainerView 
    {
    }
}
