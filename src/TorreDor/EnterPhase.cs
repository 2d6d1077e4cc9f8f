/*
 * Base command for phase switches. Execute does nothing, and Enter forwards to IGamePhases.
 */
using strange.extensions.command.impl;

namespace TorreDor {
    public class EnterPhase : Command {
        [Inject] public IGamePhases phases { get; set; }

        public override void Execute() {
        }

        protected void Enter(PhaseType type) {
            phases.Enter(type);
        }
    }
}
