/*
 * Switches the game phases to Scoring and does nothing else.
 */
namespace TorreDor {
    public class EnterScoring : EnterPhase {
        public override void Execute() {
            Enter(PhaseType.Scoring);
        }
    }
}
