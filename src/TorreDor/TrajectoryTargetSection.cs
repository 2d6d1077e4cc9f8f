/*
 * Holds a set of spline paths and hands out one of them at random, or null when the set is empty.
 */
using AlsanorFx;
using UnityEngine;

namespace TorreDor
{
	public class TrajectoryTargetSection : MonoBehaviour {
		public PolyBezier[] splines;

		public PolyBezier GetRandom() {
			if(this.splines.Length == 0) 
				return null;

			if(this.splines.Length == 1) 
				return this.splines [0];

			return this.splines [UnityEngine.Random.Range (0, this.splines.Length)];
		}
	}
}
