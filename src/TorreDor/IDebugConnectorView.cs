/*
 * Mediated view that holds settable win and loss signals.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IDebugConnectorView : IMediatableView
    {
        HandleWinSignal winSignal { get; set; }
        HandleLossSignal lossSignal { get; set; }        
    }
}
