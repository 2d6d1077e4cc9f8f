/*
 * Picks the first phase, and only while phases report init: active true enters Running and
 * dispatches game started, active false enters LevelEditor.
 */
using strange.extensions.command.impl;


namespace TorreDor
{
    public class ActivateEditorInput : Command
    {
        [Inject] public bool active { get; set; }

	[Inject] public GameStartedSignal gameStarted { get; set; }
	[Inject]  public IGamePhases phases { get; set; }

        public override void Execute()
        {
	    if (phases.IsInit())
	    {
		var activePhase = active ? PhaseType.Running : PhaseType.LevelEditor;
		phases.Enter (activePhase);
		if (active) gameStarted.Dispatch ();
	    }
        }
    }
}
