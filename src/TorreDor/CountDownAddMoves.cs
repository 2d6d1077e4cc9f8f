/*
 * Countdown state with an active flag and an integer probability list that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TorreDor {
	public class CountDownAddMoves : Hex4Component {
		public int count;
        public bool active; 
        public List<int> probability = new List<int>();
    }

}
