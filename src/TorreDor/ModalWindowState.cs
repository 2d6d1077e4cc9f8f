/*
 * States of a modal window such as the level unlock window, which the results screen sets to close
 * (0) or next level (1). NumStates, the count of those states, matches neither: RestartLevel sets
 * it to turn the window off, and the world map does not raise the unlock window while its state is
 * NumStates.
 */
namespace TorreDor
{
    public static class ModalWindowState
    {
        public const int NumStates = 2;
    }
}
