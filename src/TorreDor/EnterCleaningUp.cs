/*
 * Switches the game phases to CleaningUp and does nothing else.
 */
namespace TorreDor {
    public class EnterCleaningUp : EnterPhase {
        public override void Execute() {
            Enter(PhaseType.CleaningUp);
        }
    }
}
