/*
 * Spends one life, never going below zero, and saves the user each time.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class SubtractLife : Command
    {
        [Inject] public int timeStamp { get; set; }

        [Inject] public IUser user { get; set; }

        [Inject] public ISettings settings { get; set; }

        [Inject] public ITimeTicker timeTicker { get; set; }

        [Inject] public SaveUserSignal saveUser { get; set; }

        public override void Execute()
        {
            // The regeneration timer starts at timeStamp plus the interval only when lives were
            // full; otherwise the running nextLiveAt is kept.
            if (user.lives == settings.maxLives)
                user.nextLiveAt = timeStamp + settings.lifeUpdateInterval;
            if (user.lives > 0)
                user.lives--;

            saveUser.Dispatch(true);
        }
    }
}
