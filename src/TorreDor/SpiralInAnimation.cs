/*
 * Spirals an object into a point 1.4 units above a target position. OnEvent stores the start
 * radius and angle around that point and starts StartAnimation, which waits and then sets
 * _isAnimating. Update then turns and shrinks the radius each frame until duration has passed.
 */
using static TorreDor.ItemEvents;
using System.Collections;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
	public class SpiralInAnimation : ComponentEventReceiverBase
	{
		private float duration = 1.5f;
		private float angularSpeed = 2*Mathf.PI;
		private float startDelay = 0.2f;
		protected readonly static Vector3 offset = new Vector3(0, 1.4f);

		private bool _isAnimating;
		private Vector3 _startPosition;
		private Vector3 _targetPosition;
		private float _startTime;
		private float _radius;
		private float _thetaStart;

		private void OnEnable()
		{
			_isAnimating = false;
		}

		private void OnDisable()
		{
			_isAnimating = false;
		}

		public override float OnEvent(Event itemEvent)
		{
			float delay = 0f;
			if (itemEvent.id == ItemEventId.SpiralIn && itemEvent.options.ContainsKey("targetPosition"))
			{
				_startPosition = transform.position;
				_targetPosition = (Vector2)itemEvent.options["targetPosition"];
				_targetPosition += offset;
				Vector3 toTarget = _startPosition - _targetPosition;
	
				_radius = Mathf.Sqrt(toTarget.x * toTarget.x + toTarget.y * toTarget.y);
				_thetaStart = Mathf.Atan2(toTarget.y, toTarget.x);
				// Atan2 returns values from -π to π, so negative angles are moved into 0..2π; a
				// start straight below the centre gives -π/2, stored as 3π/2.
				if (_thetaStart < 0) { _thetaStart += 2 * Mathf.PI; }

				StartCoroutine(StartAnimation(itemEvent.delay));
				// The motion starts after delay + startDelay, so an event delay of 0.3 returns 2.0
				// and the spiral runs from 0.5 s to 2.0 s.
				delay = duration + itemEvent.delay + startDelay;
			}
			return delay;
		}

		private IEnumerator StartAnimation(float delay)
		{
			yield return new WaitForSeconds(delay + startDelay);
			_startTime = Time.time;
			_isAnimating = true;
		}

		void Update()
		{
			if (_isAnimating)
			{
				float passedTime = Time.time - _startTime;
				if (passedTime >= duration)
				{
					_isAnimating = false;
				}
				
				passedTime = passedTime > duration ? duration : passedTime;
				float angle = _thetaStart + passedTime * Equations.QuadEaseOut(passedTime, duration, 0, angularSpeed);

				float radius = _radius * (1 - Equations.QuadEaseIn(passedTime, duration, 0, 1));
				// The position is rebuilt in polar form around the centre; z comes from the
				// target, which is built from a Vector2, so z is 0.
				transform.position = new Vector3(_targetPosition.x + radius * Mathf.Cos(angle),
					 _targetPosition.y + radius * Mathf.Sin(angle),
					 _targetPosition.z);
			}
		}
	}
}
