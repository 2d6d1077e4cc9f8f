/*
 * Holds the effect id that an item triggers.
 */
using UnityEngine;

namespace TorreDor {

	public class TriggeredEffect : Hex4Component {
        public EffectId id { get; set; }
    }

}
