/*
 * Removes leftover ItemEventsBaseDelay components from every Items-layer entity on the board.
 */
using Entitas;
using Entitas.Unity;
using strange.extensions.command.impl;

namespace TorreDor
{
  public class CleanUpLeakedComponents : Command
  {
    [Inject] public IBoard board { get; set; }

    override public void Execute()
    {
      RemoveUnusedAnimationDelays();
    }

    private void RemoveUnusedAnimationDelays() {
       for (int i=0, count=board.count; i<count; i++) {
        var e = board.GetItemAt(LayerId.Items, i);
        // Cells with no Items-layer entity are skipped.
        if (e != null) {
          e.PreventComponent(CId.ItemEventsBaseDelay);
        }
      }
    }
  }
}
