/*
 * Contract for per-frame app updates. It holds settable references to the time ticker, settings,
 * energy, user, activity config and save-user signal, and OnFrameUpdate receives a float time for
 * each frame.
 */
namespace TorreDor
{
    public interface IAppFrameUpdate
    {
        ITimeTicker timeTicker { get; set; }
        ISettings settings { get; set; }
        IEnergy energy { get; set; }
        IUser user { get; set; }
        IActivityConfig activity { get; set; }
        SaveUserSignal saveUser { get; set; }

        void OnFrameUpdate(float time);
    }
}
