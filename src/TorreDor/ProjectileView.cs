/*
 * Holds the visual parts of a projectile and switches between them. SetType chooses the current
 * part, which is the clamp for a Clamp and the plunger for a Rocket. SetPosition, SetDepth and
 * OnTargetReached then act only on that part, so SetType must be called first. The part is shown
 * when the spline animator starts.
 */
using UnityEngine;
using AlsanorFx;

namespace TorreDor
{
	public class ProjectileView : MonoBehaviour
	{
		#region Members
				
		public ParticleSystem tail = null;
		public GameObject hand = null;

		// Rocket
		public GameObject rocket = null;
		public PlungerSelector plunger = null;

		// Clamp
		public ClampPosition clamp = null;


		public PolyBezierAnimator splineAnimator = null;

		private GameObject current = null;

		#endregion //Members
	

	
		#region Methods
		void Awake()
		{
			hand.SetActive(false);
			rocket.SetActive(false);
			plunger.gameObject.SetActive(false);

			splineAnimator = GetComponent<PolyBezierAnimator>();
			// The animator found on this object replaces any animator assigned in the inspector.
			splineAnimator.onStarted += onSplineAnimationStarted;
		}

		void onSplineAnimationStarted() 
		{
			// The handler removes itself, so only the first start of the animator shows the
			// current part.
			splineAnimator.onStarted -= onSplineAnimationStarted;
			this.current.SetActive(true);
		}

		public void SetType(ProjectileType type)
		{
			switch (type)
			{
				case ProjectileType.Clamp:
					current = clamp.gameObject;
					break;
				case ProjectileType.Rocket:
					current = plunger.gameObject;
					break;
				case ProjectileType.Hand:
					current = hand;
					break;
			}
		}
		
		public void SetPosition(Vector3 pos)
		{
			if(current != null) {
				ClampPosition pos2D = current.GetComponent<ClampPosition>();
				if(pos2D != null) {
					pos2D.SetPosition(pos);
					pos2D.Play();
				}
			}
		}
		
		public void SetDepth(int depth)
		{
			if(current != null) {
				PlungerSelector selector = current.GetComponent<PlungerSelector>();
				if(selector != null) {
					selector.SetArrow(depth);
				}
			}
		}

		public void OnTargetReached() {
			if (current.GetComponent<Animation>() != null &&
				current.GetComponent<Animation>().GetClipCount() > 0) {
				current.GetComponent<Animation>().Play();
				// The part is hidden once a time equal to its default clip's length has passed.
				Invoke("OnAnimationFinished", current.GetComponent<Animation>().clip.length);
			}
			// Any component on the part that has an OnTargetReached method, such as RocketView,
			// gets the call, and no receiver is required. Stopping emission ends the trail.
			current.SendMessage("OnTargetReached", SendMessageOptions.DontRequireReceiver);
			tail.enableEmission = false;
		}

		public void SetAnimationSpline(PolyBezier spline, float speed) { 
			splineAnimator.curveToFollow = spline;
			splineAnimator.speed = speed;
		}
		
		public float GetAnimationDurationByType( ProjectileType type ) {
			switch(type) {
				case ProjectileType.Clamp:
					// The negative value cuts the flight time that
					// ProjectileEffectView.GetDuration computes by 0.7 s.
					return -0.7f;
				
				default:
					return 0;
			}
		}

		void OnAnimationFinished() {
			current.SetActive(false);
		}

		#endregion //Methods
	}
}
