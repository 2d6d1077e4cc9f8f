/*
 * Fade state from one value to another over a duration, with elapsed time, easing linearly by
 * default.
 */
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor {
	public class FadingItem : Hex4Component {
        public EquationDelegate equation = Equations.Linear;
        public float from { get; set; }
		public float to { get; set; }
		public float duration { get; set; }
        public float elapsed { get; set; }
    }
}
