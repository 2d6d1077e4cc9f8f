/*
 * Contract for the timing of a delayed item move: the delay before it starts and its duration.
 */
namespace TorreDor
{
    public interface IMoveTime
    {
        float delay { get; set; }
        float duration { get; set; }
    }
}
