/*
 * Target alpha and tween time; TutorialGemSwapHappend sets these to 0 and 0.3.
 */
using UnityEngine;

namespace TorreDor {
	
	public class Opacity : Hex4Component {
		public float alpha { get; set; }
		public float tweenTime { get; set; }
}

}
