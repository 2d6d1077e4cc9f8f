/*
 * Signal with no payload; dispatching it passes no arguments to listeners.
 */
using strange.extensions.signal.impl;
using strange.framework.api;

namespace TorreDor
{   
    public class UnbindCrossContextSignal : Signal {}
}
