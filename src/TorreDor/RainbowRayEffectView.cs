/*
 * Moves this effect's transform in straight hops through a list of positions. Init reads the
 * "coordinates" list and starts Process, which runs Move once for each target and then makes that
 * target the start of the next hop; offset is added to every target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {

	// Animates a projectile between input position and target positions.
	public class RainbowRayEffectView : EffectView {

		#region Fields

		static readonly float EFFECT_TIME = 1;
		static readonly float MIN_TIME = 0.2f;

		Vector3 startPosition;
		Vector3 targetPosition;
		List<Vector3> targetPositions;

		#endregion


		#region Properties

		float timePerGem
		{
			get
			{
				// The time per hop is the smaller of an even split of EFFECT_TIME and MIN_TIME: 4
				// targets give min(0.25, 0.2) = 0.2 s, and 10 targets give 0.1 s.
				return Mathf.Min(EFFECT_TIME / targetPositions.Count, MIN_TIME);
			}
		}

		#endregion


		#region Methods

		public override void Init(System.Collections.Generic.IDictionary<string, object> options)
		{
			if (options.ContainsKey("coordinates"))
			{
				targetPositions = options["coordinates"] as List<Vector3>;
				startPosition = transform.position;
				StartCoroutine(Process());
			}
		}

		IEnumerator Process()
		{
			for (int i = 0; i < targetPositions.Count; i++)
			{
				targetPosition = targetPositions[i] + offset;
				yield return StartCoroutine(Move());
				startPosition = targetPosition;
			}
		}

		IEnumerator Move()
		{
			float time = 0;
			while (time < timePerGem)
			{
				time += Time.deltaTime;
				// Clamping makes the last step interpolate with exactly 1, so each hop ends on its
				// target before the next one starts.
				if (time > timePerGem)
					time = timePerGem;
				transform.position = Vector3.Lerp(startPosition, targetPosition, time / timePerGem);
				yield return new WaitForEndOfFrame();
			}
		}

		#endregion
	}
}
