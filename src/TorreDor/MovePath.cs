/*
 * Path component that moves an item through a list of timed target positions, with an optional
 * start delay. A step index walks the list, and the step accessors return null rather than reading
 * out of range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {

	class MovePath : Hex4Component {
		public IList<MoveStep> steps = new List<MoveStep>();
		public float currentTime = 0;
		public int currentStepIndex = 0;
		private float _delay;
		private bool _hasDelay = false;
		/// <summary>
		/// Any assignment, even 0, sets hasDelay, so an unset delay and a zero delay behave
		/// differently.
		/// </summary>
		public float delay {
            get {
				return _delay;
            }
            set {
				_delay = value;
				_hasDelay = true;
            }
        }
		public bool hasDelay {
			get {
				return _hasDelay;
			}
		}
		public bool hasSteps {
			get {
				return steps.Count > 0;
			}
		}

		public MoveStep currentStep {
			get {
				if(currentStepIndex >= steps.Count)
					return null;
				return steps[currentStepIndex];
			}
		}

		public MoveStep previousStep {
			get {
				int index = currentStepIndex - 1;
				if(index < 0 || index >= steps.Count)
					return null;
				return steps[index];
			}
		}

		/// <summary>
		/// Returns null on the last step or beyond it; with three steps, index 2 has no next step.
		/// </summary>
		public MoveStep nextStep {
			get {
				if(currentStepIndex >= steps.Count - 1)
					return null;
				return steps[currentStepIndex + 1];
			}
		}

		public MoveStep lastStep {
			get {
				if(steps.Count <= 0)
					return null;
				return steps[steps.Count - 1];
			}
		}

		/// <summary>
		/// Moves past the current step and returns null after the last one.
		/// </summary>
		public MoveStep AdvanceToNextStep() {
			currentStepIndex++;
			return currentStep;
		}

		/// <summary>
		/// Drops wait steps from the end only, stopping at the first non-wait step; e.g. move,
		/// wait, wait becomes move, and an all-wait path becomes empty.
		/// </summary>
		public void TrimWaitingStepsAtEnd() {
			for(int i = steps.Count - 1; i >= 0; i--) {
                if(!steps[i].isWaitStep) {
					break;
                }

				steps.RemoveAt(i);
            }
        }

		public void AddStep(Vector2 targetPosition, float targetTime, int direction, bool isWaitStep = false) {
			var step = new MoveStep { targetPosition = targetPosition, targetTime = targetTime, direction = direction, isWaitStep = isWaitStep
			};
			steps.Add(step);
		}
	}

	class MoveStep {
		public Vector2 targetPosition;
		public float targetTime;
		public int direction;
		public bool isWaitStep;
	}
}
