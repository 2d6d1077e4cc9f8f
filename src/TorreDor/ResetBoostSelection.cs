/*
 * Ends a boost selection: it hides the boost bubble, deselects every selected index, then resets
 * the boost.
 */
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor {
  public class ResetBoostSelection : Command
  {
    [Inject] public IBoost boost { get; set; }
    [Inject] public ShowBoostBubbleSignal showBoostBubble { get; set; }
    [Inject] public SetSelectionSignal setSelection { get; set; }

    override public void Execute() {
      showBoostBubble.Dispatch(false, BoostType.None, null);
      var indices = boost.selectedIndices;
      // The enumerator is walked before boost.Reset() runs, while the selection still exists.
      while (indices.MoveNext()) {
        var index = indices.Current;
        setSelection.Dispatch(index, false);
      }
      boost.Reset();
    }
  }
}
