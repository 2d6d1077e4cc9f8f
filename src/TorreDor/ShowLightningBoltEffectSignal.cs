/*
 * Declares a signal that carries an ItemEventId, an entity, an int list and a ColorId.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class ShowLightningBoltEffectSignal : Signal<ItemEventId, Entity, List<int>, ColorId>
    {
    }
}
