/*
 * Runs once per frame. It empties the command queue completely before updating the game phases, so
 * queued commands take effect ahead of that frame's phase logic.
 */
using strange.extensions.command.impl;

namespace TorreDor {
    public class ExecuteFrameUpdate : Command {
        [Inject] public float deltaTime { get; set; }
        [Inject] public IGamePhases phases { get; set; }
        [Inject] public ICommandQueue commandQueue { get; set; }

        public override void Execute() {
            while (commandQueue.HasNext()) {
                commandQueue.ExecuteNext();
            }

            phases.Update();
        }
    }
}
