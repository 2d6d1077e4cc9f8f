/*
 * Base for commands that end in a screen change. SwitchToPhase enters the given game phase and,
 * when both ids are non-null, sends a managed view event in the form screenId!transitionId, for
 * example Game!Won.
 */
using strange.extensions.command.impl;
namespace TorreDor
{
    public abstract class HandleScreenFlow : Command
    {
        public const string GAME_SCREEN_ID = "Game";

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }

        protected void SwitchToPhase(PhaseType type, string screenId, string transitionId)
        {
            phases.Enter(type);

            if(screenId != null && transitionId != null)
            {
                managedViewEvent.Dispatch(screenId + "!" + transitionId);
            }
        }
    }
}
