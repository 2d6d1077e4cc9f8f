/*
 * Shows one segment of a snake effect. Init turns the beam on or off and rotates it by direction,
 * and Dissolve replaces the ground and beam effects with the dissolve effect.
 */
using UnityEngine;

namespace TorreDor {
	public class SnakeBodyView : MonoBehaviour {
		public GameObject groundEffect;
		public GameObject beamEffect;
		public GameObject dissolveEffect;
		const float _up = 0;
		const float _upRight = -63;
		const float _downRight = -117;
		const float _down = 180;
		const float _downLeft = -243;
		const float _upLeft = 63;

		/// <summary>
		/// Indexed by beam direction, so its order must match the direction numbers that Init
		/// receives.
		/// </summary>
		static readonly float[] _angles = new float[] {_up, _upRight, _downRight, _down, _downLeft, _upLeft};

		public void Init(bool hasBeam, int beamDirection) {
			beamEffect.SetActive(hasBeam);
			beamEffect.transform.rotation = Quaternion.Euler(0, 0, _angles[beamDirection]);

			if ( beamDirection == BoardNeighbors.NORTH || beamDirection == BoardNeighbors.SOUTH) {
				beamEffect.transform.localScale = new Vector3(1, 0.93f, 1);
			}
		}

		public void Dissolve() {
			beamEffect.SetActive(false);
			groundEffect.SetActive(false);
			dissolveEffect.SetActive(true);
		}
	}
}
