/*
 * When the target is reached, hides the rocket mesh and, if a prefab is set, spawns the explosion
 * as a child at the rocket's local origin so that it moves with the rocket.
 */
using UnityEngine;

namespace TorreDor
{
	public class RocketView : MonoBehaviour 
	{
		public MeshRenderer rocketMesh = null;
		
		public GameObject explosionEffectPrefab = null;
		
		public void OnTargetReached() {
			this.rocketMesh.enabled = false;
			if(explosionEffectPrefab != null) {
				GameObject explosionEffect = Object.Instantiate(explosionEffectPrefab);
				explosionEffect.transform.parent = this.gameObject.transform;
				explosionEffect.transform.localPosition = Vector3.zero;
			}
		}
	}
}
