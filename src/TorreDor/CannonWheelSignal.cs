/*
 * Declares a parameterless cannon-rotation signal and a wheel-hit signal that carries
 * HitWheelData.
 */
using strange.extensions.signal.impl;
using Entitas;

namespace TorreDor
{
    public class RotateCannonsSignal : Signal { }

    public class HitWheelSignal : Signal<HitWheelData> { }
}
