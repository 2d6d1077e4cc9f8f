/*
 * Removes every climber that reached the top, with its view and without spawning a replacement,
 * and then empties that list. When resumeGame is set, play restarts. If the game is pausing,
 * HandleItems is stored as the phase to resume into; otherwise viral spreading is switched off and
 * HandleItems is dispatched right away.
 */
using strange.extensions.command.impl;
using Entitas.Unity;
using Entitas;

namespace TorreDor
{
  public class ClearFinishedClimbers : Command
  {
    [Inject] public bool resumeGame { get; set; }
    [Inject] public IClimber climber { get; set; }
    [Inject] public RemoveAndScoreItemSignal removeAndScore { get; set; }
    [Inject] public IRound round { get; set; }
    [Inject] public IGamePhases phases { get; set; }
    [Inject] public IViralSpread viralSpread {get; set;}
    [Inject] public EnterHandleItemsSignal handleItems {get; set;}
    public override void Execute()
    {
      foreach(var entity in climber.climbersReachedTop) {
        // PreventScoring is added before the remove-and-score dispatch, so it is already present
        // while the removal runs.
        entity.EnsureComponent(CId.PreventScoring);
        removeAndScore.Dispatch(entity, new RemoveAndScoreItem.Options {
          removeView = true,
          spawnItem = false
        });
        entity .PreventComponent(CId.RegisterObjective);
      }
      // The list is cleared only after the loop, so the collection is not changed while it is
      // being enumerated.
      climber.climbersReachedTop.Clear();

      if (resumeGame) {
        round.gameMode = GameMode.Running;
        if (phases.currentType == PhaseType.Pausing) {
          round.pausedPhase = PhaseType.HandleItems;
        } else {
          viralSpread.isSpreading = false;
          handleItems.Dispatch();
        }
      }
    }
  }
}
