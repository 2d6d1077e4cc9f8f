/*
 * Holds the win and loss signals that its mediator assigns on register.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class DebugConnectorView : MediatableView, IDebugConnectorView
    {
        DebugConnectorMediator _mediator;

        public HandleWinSignal winSignal { get; set; }

        public HandleLossSignal lossSignal { get; set; }

    }
}
