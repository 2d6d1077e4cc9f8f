/*
 * Move tween toward a target index from a start x/y, with duration, elapsed time and delay; it
 * holds a QuadEaseIn equation, a LinearTurnBackHalf delegate and a returnBack flag.
 */
using Alsanor.Utils;

namespace TorreDor {
	
    public class Moving : Hex4Component {
		public EquationDelegate equation = Equations.QuadEaseIn;
		public LinearTurnBackDelegate LinearHalfReturn = Equations.LinearTurnBackHalf;
        public int startX { get; set; }
        public int startY { get; set; }
        public int targetIndex { get; set; }
		public float duration { get; set; }
        public float elapsed { get; set; }
        public float delay { get; set; }
        public bool returnBack { get; set; }
    }

}
