/*
 * Drives the tutorial's speech bubble and teacher character on screen. RefreshTutorial waits out a
 * bubble change when the step's position differs, stores the step and calls refreshLastStep, which
 * the owner must set beforehand. Show places the bubble, ShowTeacherAtPosition eases the teacher
 * to the matching height over a distance-based time, and Hide stops all coroutines and sends the
 * teacher off screen. Both heights come from one position mapping.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Utils;
using strange.extensions.pool.api;

namespace TorreDor { 
	public class TutorialUIView:WireableView,ITutorialUIView{
		public TutorialSpeechBubble speechBubble;
		public GameObject teacher;
		/// <summary>
		/// The last text passed to Show; the bubble's show animation runs only when the text
		/// changes.
		/// </summary>
		string currentText = "";

		/// <summary>
		/// Animation time is distance / MAX_DISTANCE * MAX_DURATION, so 1000 units take 1.5 s.
		/// </summary>
		private const float MAX_DISTANCE = 1000f;
		private const float MAX_DURATION = 1.5f;
		private const float MIN_DURATION = 0.5f;

		private CharacterPosition lastPosition;

		private Coroutine animateContainerRoutine;

		/// <summary>
		/// Set by TimedTutorialStep: 1 when the step is the first or moves the character, 0
		/// otherwise.
		/// </summary>
		public float delay { get; set;}

		public TutorialViewData currentViewData { get; set;}

		public System.Action refreshLastStep { get; set;}

		public void Show(string text, CharacterPosition position)
		{
			// Empty text hides the bubble instead; non-empty text also moves the bubble to the
			// height for the position.
			if(text != ""){
				speechBubble.SetText(text);
				if(text != currentText){
					speechBubble.Show();
				}
				Vector3 pos = speechBubble.transform.localPosition;
				pos.y = GetBubblePositionFromCharacter(position);
				speechBubble.transform.localPosition = pos;
			}else {
				speechBubble.JustOut();
			}
			currentText = text;
		}

		public void Hide()
		{
			StopAllCoroutines();
			currentViewData = null;
			currentText = "";

			speechBubble.JustOut();
			ShowTeacherAtPosition(CharacterPosition.off, null);
		}

		public void RefreshTutorial(TutorialViewData data)
		{
			// Coroutines cannot start on an inactive object, so a refresh made then is dropped.
			if(!gameObject.activeInHierarchy){
				return;
			}
			StartCoroutine(TimedTutorialStep(data));
		}

		private IEnumerator TimedTutorialStep(TutorialViewData data)
		{
			delay = 0;

			// A position change hides the bubble and waits 0.4 s before the step is stored, so the
			// old bubble leaves first.
			if(currentViewData != null){
				if(currentViewData.position != data.position){
					delay = 1.0f;
					speechBubble.JustOut();
					yield return new WaitForSeconds(0.4f);
				}
			}else{
				delay = 1.0f;
			}

			currentViewData = data;
			// refreshLastStep is called directly, so it must be assigned before any refresh.
			refreshLastStep();
		}

		public void ShowTeacherAtPosition(CharacterPosition position,System.Action callback)
		{
			float targetPosition = GetBubblePositionFromCharacter(position);

			//Call Animation to Step 1 with time based on distance
			float copiedDistance = teacher.transform.localPosition.y;
			float targetDistance = targetPosition;
			// Example: from -580 to top at 580 is 1160 units, 1.16 * 1.5 = 1.74 s; from bottom to
			// off (-580 to -1500) is 920 units, 1.38 s.
			float animTime = Mathf.Abs(Mathf.Abs(copiedDistance - targetDistance)/MAX_DISTANCE*MAX_DURATION);

			if(lastPosition != position){
				//we need a minimum duration when the target position changes
				//so the movement is not too fast and the jump effect is visible
				animTime = System.Math.Max(MIN_DURATION,animTime);
			}
			lastPosition = position;

			if(callback != null){
				// The callback runs after animTime seconds, about when the teacher arrives.
				StartCoroutine(DelayCallback(callback,animTime));
			}

			SetCharactersVerticalPosition(animTime,targetPosition);
		}

		private void SetCharactersVerticalPosition(float time,float targetPosition) {
			// Skips when inactive, and stops any running move first so two animations never drive
			// the teacher's y at once.
			if(!gameObject.activeInHierarchy){
				return;
			}

			if(animateContainerRoutine != null){
				StopCoroutine(animateContainerRoutine);
			}
			animateContainerRoutine = StartCoroutine(AnimateContainer(time,targetPosition));
		}

		private IEnumerator AnimateContainer(float duration,float endValue) {
			EquationDelegate equation = Equations.QuadEaseInOut;
			float startValue = teacher.transform.localPosition.y;

			if(startValue == endValue) {
				yield break;
			}
			float diff = endValue - startValue;
			float t = 0f;
			Vector3 pos = teacher.transform.localPosition;
			while (t < duration){
				// Quad ease in-out yields an offset from 0 to diff over the duration, added to the
				// start height.
				pos.y = startValue + equation(t,duration,0,diff);
				teacher.transform.localPosition = pos;
				t += Time.deltaTime;
				yield return new WaitForFixedUpdate();
			}
			// Snaps to the exact end value, since the loop stops at its last step before duration.
			pos.y = endValue;
			teacher.transform.localPosition = pos;

		}

		private IEnumerator DelayCallback(System.Action callback,float delay)
		{
			yield return new WaitForSeconds(delay);
			callback();
			yield break;
		}
			
		private float GetBubblePositionFromCharacter(CharacterPosition position)
		{
			// Bottom and middle share -580; any unlisted position falls back to -700.
			switch(position)
			{
			case CharacterPosition.bottom: return -580;
			case CharacterPosition.middle: return -580;
			case CharacterPosition.top: return 580;
			case CharacterPosition.off: return -1500;
			default:return  -700;
			}
		}
	}
}
