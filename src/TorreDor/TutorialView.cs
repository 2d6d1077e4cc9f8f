/*
 * Shows the tutorial's helping hand and loops its motion. AnimateHelpingHand places the hand at
 * the first waypoint and picks a click or swipe animation trigger. When the first two waypoints
 * differ, Update moves the hand linearly toward the second over _animationDuration, holds for
 * _animationWaitDuration and restarts. Only the first two waypoints are used.
 */
using strange.extensions.dispatcher.eventdispatcher.api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils.Math;
using Alsanor.Utils;
using strange.extensions.pool.api;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	using Vector2F = Alsanor.Utils.Math.Vector2F;

	public class TutorialView : MediatableView
	, ITutorialView
	{
		public SpriteRenderer helpingHand;

		/// <summary>
		/// Added to every animated position, so the hand sits offset from the point it marks.
		/// </summary>
		private Vector2F _offsetVector = new Vector2F { x = 0.6f, y = -0.7f };
		private float _animationDuration = 1f;
		private float _animationWaitDuration = 1.5f;

		// Animation
		private bool _animateHand;
		private IList<Vector2F> _waypoints;
		private Vector2F _progressVector;
		private float _animationProgress;
		private float _animationWaitTimeElapsed;

		void Update()
		{
			if (_animateHand)
			{
				// Progress runs from 0 to 1 over _animationDuration (1 s). Past 1 the hand stays
				// put while the wait timer runs, then both reset to 0 and the swipe restarts from
				// the first waypoint.
				_animationProgress += Time.deltaTime / _animationDuration;

				if (_animationProgress > 1f)
				{
					_animationWaitTimeElapsed += Time.deltaTime;

					if (_animationWaitTimeElapsed > _animationWaitDuration)
					{
						ResetAnimationProgress();
					}
				}
				else
				{
					UpdateHelpingHandPosition();
				}
			}
		}

		private void ResetAnimationProgress()
		{
			_animationProgress = 0f;
			_animationWaitTimeElapsed = 0f;
		}

		private void UpdateHelpingHandPosition()
		{
			// Example: waypoints (0,0) and (2,0) at progress 0.5 give (1,0) plus offset, that is
			// (1.6, -0.7); z is kept.
			var pos = _waypoints[0] + (_progressVector * _animationProgress) + _offsetVector;

			var localPos = helpingHand.transform.localPosition;
			helpingHand.transform.localPosition = new Vector3(pos.x, pos.y, localPos.z);
		}

		public void AnimateHelpingHand(IList<Vector2F> waypoints)
		{
			// Returns early when Log.Assert reports fewer than two waypoints; nothing is shown
			// then.
			if (!Log.Assert(waypoints.Count > 1, "Not enought waypoints to animate helping hand"))
			{
				return;
			}

			helpingHand.gameObject.SetActive(true);

			Animator anim = helpingHand.GetComponent<Animator>();

			//Check if there is any movement
			if(waypoints[0].x == waypoints[1].x && waypoints[0].y == waypoints[1].y){
				_animateHand = false;
				//Call click animation if moving wasnt required
				anim.SetTrigger("click");
			}else {
				_animateHand = true;
				//Call swipe animation if moving is needed
				anim.SetTrigger("swipe");
			}

			var localPosition = helpingHand.transform.localPosition;
			helpingHand.transform.localPosition = new Vector3(waypoints[0].x, waypoints[0].y, localPosition.z);

			// Stored before the reset, so the following UpdateHelpingHandPosition call at progress
			// 0 moves the hand to waypoint 0 plus offset.
			_progressVector = waypoints[1] - waypoints[0];
			_waypoints = waypoints;

			ResetAnimationProgress();
			UpdateHelpingHandPosition();
		}

		public void HideHelpingHand()
		{
			helpingHand.gameObject.SetActive(false);
			// Clearing the flag halts Update's motion; progress is reset on the next
			// AnimateHelpingHand call.
			_animateHand = false;
		}
	}
}
