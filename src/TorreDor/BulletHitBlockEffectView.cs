/*
 * Spawns one bullet-block object under this effect when initialised with a direction. The object
 * points at the opposite direction, nudged by a small angle that depends on the direction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class BulletHitBlockEffectView : EffectView
	{
		public GameObject bulletBlockPrefab;
		public float angleOffset = 4;

		private readonly float _angle = 360 / BoardNeighbors.COUNT;
		private readonly float[] _angleOffsets = new float[]{0, 1, -1, 0, 1, -1};

		public override void Init(IDictionary<string, object> options)
		{
			GameObject bulletPrefab = bulletBlockPrefab;
			if(options.ContainsKey("directions"))
			{
				int dir = (int)options["directions"];
				ShootBullet(BoardNeighbors.OPPOSITE_OF(dir), bulletPrefab);
			}
		}

		void ShootBullet(int dir, GameObject prefab)
		{
			GameObject item = GameObject.Instantiate(prefab);
			item.SetActive(true);
			item.transform.parent = transform;

			float randomAngleOffset = angleOffset * _angleOffsets [dir];
			// For example, with _angle 60, angleOffset 4 and dir 2, the offset is 4 * -1 = -4, so
			// the angle is -120 + 4 = -116 degrees about Z.
			float angle = dir * -_angle - randomAngleOffset;

			item.transform.Rotate (new Vector3 (0, 0, angle));
			item.transform.localPosition = Vector3.zero;
		}
	}
}
