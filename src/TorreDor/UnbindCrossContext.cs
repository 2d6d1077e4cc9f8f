/*
 * Detaches every cached cross-context signal from the command binder, removing both its ReactTo
 * listener and its binding, then empties the cache.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace TorreDor {
  public class UnbindCrossContext : Command
  {
    [Inject] public ICrossContextSignalCache crossContextSignalCache { get; set; }
    override public void Execute() {
      var signals = crossContextSignalCache.signals;
      foreach(var cachedSignal in signals) {
        cachedSignal.RemoveListener(commandBinder.ReactTo);
        commandBinder.Unbind(cachedSignal);
      }
      // The cache is emptied only after the loop finishes, not during enumeration.
      signals.Clear();
    }
  }
}
