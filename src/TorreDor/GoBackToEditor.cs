/*
 * Returns from a test game to the level editor: it flags the editor active, removes the running
 * game, then sends the view events for restart cleanup and editor start, cleanup first.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class GoBackToEditor : Command
    {
        [Inject] 
        public ILevelEditor levelEditor { get; set; }

        [Inject] 
        public RemoveGameSignal removeGame { get; set; }

        [Inject] 
        public ManagedViewEventSignal managedViewEvent { get; set; }

        public override void Execute()
        {
            levelEditor.isActive = true;
            removeGame.Dispatch();
            managedViewEvent.Dispatch("!RestartCleanup");
            managedViewEvent.Dispatch("!StartEditor");
        }
    }
}
