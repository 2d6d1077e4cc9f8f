/*
 * Switches the game phases to RenderRefilling and does nothing else.
 */
namespace TorreDor {
    public class EnterRenderRefilling : EnterPhase {
        public override void Execute() {
            Enter(PhaseType.RenderRefilling);
        }
    }
}
