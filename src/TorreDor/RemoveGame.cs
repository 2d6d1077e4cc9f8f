/*
 * Tears down a running game. It marks the game unloaded, dispatches the mission-stage clean
 * signal, stops the per-frame game update and clears the phases. It then hides the tutorial and
 * finally unbinds the cross-context signals.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor {
  public class RemoveGame : Command
  {
    [Inject] public IMediatorCache mediators { get; set; }
    [Inject] public Hex4Context context { get; set; }
    [Inject] public UnbindCrossContextSignal unbindCrossContext { get; set; }
    [Inject] public IGame game { get; set; }
    [Inject] public MissionStageCleanSignal objClean { get; set; }
    [Inject] public IGamePhases phases { get; set; }
    [Inject] public IGameFrameUpdate gameFrameUpdate { get; set; }
    [Inject] public IUIState uiState { get; set; }
    [Inject] public ITickService tickService { get; set; }
    [Inject] public HideTutorialSignal hideTutorial { get; set; }

    override public void Execute() {
      game.loaded = false;

      objClean.Dispatch();
      ClearGamePhases();
      hideTutorial.Dispatch();
      unbindCrossContext.Dispatch();
    }

    private void ClearGamePhases() {
      // Unsubscribing first stops frame updates from running against the command queue and phases
      // that are nulled just below.
      tickService.onFrameUpdate -= gameFrameUpdate.OnGameFrameUpdate;

      gameFrameUpdate.commandQueue = null;
      gameFrameUpdate.phases = null;
      phases.Clear();
    }
  }
}
