/*
 * Phase lifecycle: Enter takes a PhaseType and isRunning exposes state across Start, Update, Stop
 * and Finish. Add returns IPhase, so calls that register IHex4System instances can be chained.
 */
namespace TorreDor
{
    public interface IPhase
    {
        bool isRunning { get; }
        void Enter(PhaseType type);
        void Start();
        IPhase Add(IHex4System system);
        void Update();
        void Stop();
        void Finish();
    }
}
