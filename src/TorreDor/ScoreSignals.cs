/*
 * Declares scoring signals that carry a Combo, an int or an entity, plus a parameterless
 * render-dissolving signal.
 */
using strange.extensions.signal.impl;
using Entitas;

namespace TorreDor
{
    public class ScoreComboSignal : Signal<Combo>
    {
    }

    public class EnterRenderDissolvingSignal : Signal { }

    public class ComboSignal : Signal<int>
    {
    }

    public class ScoreItemHitsSignal : Signal<Entity> { }
}
