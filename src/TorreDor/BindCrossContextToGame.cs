/*
 * Binds each listed game signal to its command in this context and adds that signal's instance to
 * a shared cross-context signal cache. Execute calls the generic helper once per signal and
 * command pair, and the helper does both the binding and the cache registration.
 */
using strange.extensions.signal.impl;

using strange.framework.api;

using strange.extensions.command.api;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class BindCrossContextToGame : Command
    {
        [Inject]
        public ICrossContextSignalCache crossContextSignalCache { get; set; }

        public override void Execute()
        {
            this.BindCommand<StartGameSignal, StartGame>();
            this.BindCommand<ResumeGameSignal, ResumeGame>();
            this.BindCommand<ResumeGameSafelySignal, ResumeGameSafely>();
            this.BindCommand<CancelGameSignal, CancelGame>();
            this.BindCommand<RemoveGameSignal, RemoveGame>();
            this.BindCommand<MissionStageCleanSignal, MissionStageClean>();
            this.BindCommand<PuzzleMissionDoneSignal, PuzzleMissionDone>();
            this.BindCommand<PauseGameSignal, PauseGame>();
            this.BindCommand<AddMovesSignal, AddMoves>();
            this.BindCommand<ClearFinishedClimbersSignal, ClearFinishedClimbers>();
            this.BindCommand<StartLastHurrahSignal, LastHurrahHandleItemPlacing>();
            this.BindCommand<CalculateObjectiveHitpointsSignal, CalculateObjectiveHitpoints>();
            this.BindCommand<ActivateEditorInputSignal, ActivateEditorInput>();
        }

        private void BindCommand<TSignal,TCommand>()
            where TSignal : BaseSignal
            where TCommand : Command
        {
            // Pooled lets StrangeIoC reuse command instances between dispatches. Weak lets a later
            // binding for the same signal replace this one.
            commandBinder.Bind<TSignal>().To<TCommand>().Pooled().Weak();
            // The instance comes from the injection binder, so the cache holds the same signal
            // object that triggers the bound command.
            var baseSignal = injectionBinder.GetInstance<TSignal>() as BaseSignal;
            crossContextSignalCache.signals.Add(baseSignal);
        }
        
    }
}
