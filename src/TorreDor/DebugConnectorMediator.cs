/*
 * Hands the injected win and loss signals to the debug view on register, so that the view can end
 * a level.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class DebugConnectorMediator : Mediator<IDebugConnectorView>
    {
        [Inject]
        public HandleWinSignal handleWin { get; set; }

        [Inject]
        public HandleLossSignal handleLoss { get; set; }

        public override void OnRegister()
        {
            view.lossSignal = handleLoss;
            view.winSignal = handleWin;
        }
    }
}
