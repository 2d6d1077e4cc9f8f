/*
 * Launches a ProjectileView toward a target and sets when the effect is removed. Init reads "type"
 * and "targetPosition". A Clamp is placed straight at the target. A Rocket follows a path from
 * sections[4], whose last node is moved onto the target, and OnTargetReached is passed on to the
 * projectile once the flight time has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using AlsanorFx;

namespace TorreDor
{
	public class ProjectileEffectView : EffectView
	{
		#region Constants
		private const float EFFECT_DURATION = 1f;
		#endregion //Constants
		
		#region Members
	
		public ProjectileView projectile = null;

		public TrajectoryTargetSection[] sections = new TrajectoryTargetSection[0];
	
		#endregion //Members
	

	
		#region Methods

		void Start()
		{
			gameObject.transform.position = new Vector3(0, 0, 0);
		}

		public override void Init( IDictionary<string, object> options )
		{
			
			float duration = GetDuration(options);

			// Removal comes one second after the flight. For a Clamp the projectile lowers the
			// time by 0.7, so a base duration of 2 gives 1.3 s of flight and removal at 2.3 s.
			secondsUntilRemove = duration + EFFECT_DURATION;

			ProjectileType type = (ProjectileType)options["type"];
			Vector3 targetPosition = ((Vector3)options["targetPosition"]) + EffectView.offset;

			switch (type)
			{
				case ProjectileType.Clamp:
					projectile.SetType((ProjectileType) options["type"]);
					projectile.SetPosition(targetPosition);

					break;
				case ProjectileType.Rocket:
					
					AlsanorFx.PolyBezier spline = this.GetLinerSpline();
					if (spline != null){
						spline.nodes[spline.nodes.Length-1] = targetPosition;

						projectile.SetType((ProjectileType) options["type"]);
						projectile.SetDepth((int)options["targetDepth"]);
						projectile.SetAnimationSpline(spline, 1.0f / duration);

						Invoke("OnTargetReached", duration);
					}
					else {
						Debug.Log("No Spline Returned !");
						// secondsUntilRemove is already set at this point, so the effect is still
						// removed on time.
						return;
					}

					break;
			}
		}
		
		public override float GetDuration( IDictionary<string, object> options )
		{
			return duration + this.projectile.GetAnimationDurationByType((ProjectileType) options["type"]);
		}
		
		public PolyBezier GetRandomSplineFromSection(Vector3 targetPosition)
		{
			// Picks a section by the target's quadrant: x and y both negative use 0, other
			// negative x use 1, non-negative x with positive y use 2, and all else use 3.
			if(targetPosition.x < 0) {
				if(targetPosition.y < 0) {
					return this.sections[0].GetRandom();
				}
				else {
					return this.sections[1].GetRandom();
				}
			}
			else {
				if(targetPosition.y > 0) {
					return this.sections[2].GetRandom();
				}
				else {
					return this.sections[3].GetRandom();
				}
			}
		}

		public PolyBezier GetLinerSpline()
		{
			return this.sections[4].GetRandom();
		}

		void OnTargetReached() {
			projectile.OnTargetReached();
		}

		#endregion //Methods
	}
}
