/*
 * Holds the move in progress: origin and target ints and whether a drag started.
 */
namespace TorreDor
{
    public interface ICurrentMove
    {
        int origin { get; set; }
        int target { get; set; }
        bool dragStarted { get; set; }
    }
}
