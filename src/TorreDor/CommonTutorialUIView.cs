/*
 * Drives a tutorial overlay. RefreshTutorial starts a coroutine that stores the step data, picks a
 * move delay and calls refreshLastStep so the mediator can move the teacher; Show then fills the
 * speech bubble and, after a short wait, enables input and lifts the step's highlighted panel and
 * button above the mask. Highlighting reparents the found objects under highlight nodes and raises
 * their depths by 125; ToNextStep reverses this and then calls toNextStep. The goal fields, origin
 * parents and acceptInput are shared between highlighting and ToNextStep, so the two must
 * alternate. Hide clears the step and slides the teacher off screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Strange.Mediators;
using Alsanor.Utils.Math;
using Alsanor.Utils;
using GAF.Core;

namespace TorreDor
{
	public class CommonTutorialUIView : MediatableView, ICommonTutorialUIView
	{
		public TutorialSpeechBubble speechBubble;

		public GameObject teacher;

		public GameObject touchMask;

		public GameObject blackMask;

		public Transform highlightBtNode;

		public Transform highlightNode;

		public Transform tutorialHand;

		public UISprite handSprite;

		public UISprite blackSprite;

		public float delay { get; set; }

		public TutorialViewData currentViewData { get; set; }

		public Action refreshLastStep { get; set; }

		public Action toNextStep { get; set; }

		private const float MAX_DISTANCE = 800f;

		private const float MAX_DURATION = 1.5f;

		private const float SPEED = 800f;

		private Transform goalButton;

		private Transform originButtonParent;

		private Transform goalPanel;

		private Transform originPanelParent;

		private UIPanel[] goalPanels;

		private UIPanel[] goalBtPanels;

		private GAFMovieClip[] goalClip;

		private bool acceptInput;

		/// <summary>
		/// Remembers the last shown text so that repeating the same text does not replay the
		/// bubble's show animation.
		/// </summary>
		private string currentText = "";

		private Coroutine animateContainerRoutine;

		private void OnEnable()
		{
			// Each enable starts with the masks, hand, teacher and bubble hidden and input
			// blocked.
			Reset();
		}

		public void Show(string text, CharacterPosition position)
		{
			// An empty text only pulls the bubble out; a non-empty text sets the world map
			// NoEscape flag, which Hide clears once the teacher has left.
			if (text != "")
			{
				WorldMapView_New.NoEscape = true;
				// At the off position no teacher or bubble is shown; input is accepted at once and
				// highlighting starts without the 0.6 s wait.
				if (position == CharacterPosition.off)
				{
					speechBubble.gameObject.SetActive(value: false);
					teacher.SetActive(value: false);
					acceptInput = true;
					CheckHighlightButton();
					return;
				}
				speechBubble.gameObject.SetActive(value: true);
				teacher.SetActive(value: true);
				speechBubble.SetText(text);
				if (text != currentText)
				{
					speechBubble.Show();
				}
				StartCoroutine(AcceptInput());
				Vector3 localPosition = speechBubble.transform.localPosition;
				// The bubble's y uses the same table as the teacher's target, so a top step puts
				// it at 580.
				localPosition.y = GetBubblePositionFromCharacter(position);
				speechBubble.transform.localPosition = localPosition;
			}
			else
			{
				speechBubble.JustOut();
			}
			currentText = text;
		}

		public void Hide()
		{
			// Stopping the coroutines cancels a pending AcceptInput or step coroutine before the
			// state is cleared; the teacher stays visible (hideTeach false) so it can slide to off
			// (-1300) before the callback disables it.
			StopAllCoroutines();
			currentViewData = null;
			currentText = "";
			speechBubble.JustOut();
			Reset(hideTeach: false);
			ShowTeacherAtPosition(CharacterPosition.off, delegate
			{
				teacher.SetActive(value: false);
				WorldMapView_New.NoEscape = false;
			});
		}

		private IEnumerator AcceptInput()
		{
			yield return new WaitForSeconds(0.6f);
			acceptInput = true;
			CheckHighlightButton();
		}

		private void Reset(bool hideTeach = true)
		{
			acceptInput = false;
			touchMask.SetActive(value: false);
			blackMask.SetActive(value: false);
			tutorialHand.gameObject.SetActive(value: false);
			if (hideTeach)
			{
				teacher.SetActive(value: false);
			}
			speechBubble.JustOut();
		}

		public void RefreshTutorial(TutorialViewData data)
		{
			StartCoroutine(TimedTutorialStep(data));
		}

		public void ToNextStep()
		{
			// The acceptInput guard makes repeated clicks count once. The method returns
			// highlighted objects to their original parents, lowers their depths by the 125 they
			// were raised, clears the goal fields and only then calls toNextStep, which must be
			// assigned.
			if (acceptInput)
			{
				acceptInput = false;
				if (goalButton != null)
				{
					goalButton.parent = originButtonParent;
					ResetGoalBtDepth(-125);
					NGUITools.MarkParentAsChanged(goalButton.gameObject);
					// Item 4001 sits in a HorizontalGrid; after it is returned, the grid is
					// re-centred only if it is active.
					if (goalButton.name== "4001")
                    {
						HorizontalGrid gird= originButtonParent.GetComponent<HorizontalGrid>();
						if (gird != null&&gird.gameObject.activeInHierarchy)
                        {
							gird.ReSetCenter();
						}
					}
					goalBtPanels = null;
					goalClip = null;
					goalButton.gameObject.SetActive(value: true);
					highlightBtNode.localPosition = Vector3.zero;
					highlightBtNode.localScale = Vector3.one;
					tutorialHand.gameObject.SetActive(value: false);
				}
				if (goalPanel != null)
				{
					goalPanel.parent = originPanelParent;
					NGUITools.MarkParentAsChanged(goalPanel.gameObject);
					ResetGoalDepth(-125);
					goalPanels = null;
					goalPanel.gameObject.SetActive(value: true);
					highlightNode.localPosition = Vector3.zero;
					highlightNode.localScale = Vector3.one;
				}
				originButtonParent = null;
				originPanelParent = null;
				goalButton = null;
				goalPanel = null;
				toNextStep();
			}
		}

		public void ShowTeacherAtPosition(CharacterPosition position, Action callback)
		{
			teacher.SetActive(value: true);
			float bubblePositionFromCharacter = GetBubblePositionFromCharacter(position);
			// Duration is distance divided by 800 units per second, floored at delay; for example,
			// moving from -700 to 580 takes 1280 / 800 = 1.6 s.
			float moveDuration = Mathf.Abs(teacher.transform.localPosition.y - bubblePositionFromCharacter) / 800f;
			moveDuration = Math.Max(delay, moveDuration);
			if (callback != null)
			{
				// The callback fires after the full move time in its own coroutine, which
				// SetCharactersVerticalPosition does not cancel.
				StartCoroutine(DelayCallback(callback, moveDuration));
			}
			SetCharactersVerticalPosition(moveDuration, bubblePositionFromCharacter);
		}

		public Transform FindTransform(string path)
		{
			// Paths are resolved from this view's parent, so they start from sibling screens.
			return transform.parent.Find(path);
		}

		private void ShowTutorialHand(Vector3 pos)
		{
			Vector3 zero = Vector3.zero;
			// Only the first helpingHand entry is used, as an offset added to the hand's local
			// position after the hand is placed at the target's world position.
			if (currentViewData.helpingHand != null && currentViewData.helpingHand.Count > 0)
			{
				Vector2F vector2F = currentViewData.helpingHand[0];
				zero.x += vector2F.x;
				zero.y += vector2F.y;
			}
			tutorialHand.gameObject.SetActive(value: true);
			tutorialHand.position = pos;
			tutorialHand.localPosition += zero;
			// handIndex selects the sprite guide_hand_N; for indices 1 and 4 the container tilts
			// -50 degrees and the sprite is counter-rotated +50, and every other index gets the
			// mirror image.
			handSprite.spriteName = "guide_hand_" + currentViewData.handIndex;
			handSprite.MakePixelPerfect();
			if (currentViewData.handIndex == 1 || currentViewData.handIndex == 4)
			{
				tutorialHand.transform.localEulerAngles = new Vector3(0f, 0f, -50f);
				handSprite.transform.localEulerAngles = new Vector3(0f, 0f, 50f);
			}
			else
			{
				tutorialHand.transform.localEulerAngles = new Vector3(0f, 0f, 50f);
				handSprite.transform.localEulerAngles = new Vector3(0f, 0f, -50f);
			}
		}

		private void SetCharactersVerticalPosition(float time, float targetPosition)
		{
			// Only one slide runs at a time; a new target stops the previous slide and starts from
			// wherever the teacher is.
			if (animateContainerRoutine != null)
			{
				StopCoroutine(animateContainerRoutine);
			}
			animateContainerRoutine = StartCoroutine(AnimateContainer(time, targetPosition));
		}

		private IEnumerator AnimateContainer(float duration, float endValue)
		{
			EquationDelegate equation = Equations.QuadEaseInOut;
			float startValue = teacher.transform.localPosition.y;
			// Exact equality skips the animation. t advances by the frame delta while the loop
			// yields per fixed update, and the final assignment snaps to endValue.
			if (startValue == endValue)
			{
				yield break;
			}
			float diff = endValue - startValue;
			float t = 0f;
			Vector3 pos = teacher.transform.localPosition;
			while (t < duration)
			{
				pos.y = startValue + equation(t, duration, 0f, diff);
				teacher.transform.localPosition = pos;
				t += Time.deltaTime;
				yield return new WaitForFixedUpdate();
			}
			pos.y = endValue;
			teacher.transform.localPosition = pos;
		}

		private IEnumerator DelayCallback(Action callback, float delay)
		{
			yield return new WaitForSeconds(delay);
			callback();
		}

		private IEnumerator TimedTutorialStep(TutorialViewData data)
		{
			// The delay becomes 0.2 when the teacher changes position, after the bubble is pulled
			// out and 0.4 s pass, and is 0.1 otherwise; a larger data.delay wins, so 0.5 gives
			// 0.5.
			delay = 0.1f;
			if (currentViewData != null)
			{
				if (currentViewData.position != data.position)
				{
					delay = 0.2f;
					speechBubble.JustOut();
					yield return new WaitForSeconds(0.4f);
				}
			}
			else
			{
				delay = 0.1f;
			}
			currentViewData = data;
			delay = Math.Max(data.delay, delay);
			refreshLastStep();
			// Steps without a highlight button start with the touch mask; other steps show the
			// black mask until CheckHighlightButton decides.
			ShowTouchMask(currentViewData.highlightButton == null);
			// A transparent step clears the mask sprite name.
			blackSprite.spriteName = (currentViewData.transparent ? "" : "common_mask");
		}

		private void ShowTouchMask(bool show)
		{
			// The two masks are exclusive: exactly one is active.
			blackMask.SetActive(!show);
			touchMask.SetActive(show);
		}

		private void CheckHighlightPanel()
		{
			string highlightPanelPath = currentViewData.highlightPanel;
			goalPanel = null;
			if (highlightPanelPath != null)
			{
				goalPanel = FindHighlightUI(highlightPanelPath);
			}
			// The panel moves under highlightNode, which copies its local position and scale while
			// the panel's own values are reset; its UIPanels are raised by 125 in depth and
			// sorting order.
			if (!(goalPanel == null))
			{
				originPanelParent = goalPanel.parent;
				goalPanel.parent = highlightNode;
				NGUITools.MarkParentAsChanged(goalPanel.gameObject);
				highlightNode.localPosition = goalPanel.localPosition;
				highlightNode.localScale = goalPanel.localScale;
				goalPanel.localPosition = Vector3.zero;
				goalPanel.localScale = Vector3.one;
				goalPanels = goalPanel.GetComponentsInChildren<UIPanel>();
				ResetGoalDepth(125);
				goalPanel.gameObject.SetActive(value: true);
			}
		}

		private void ResetGoalDepth(int addDepth)
		{
			if (goalPanels != null)
			{
				foreach (UIPanel uIPanel in goalPanels)
				{
					// Destroyed panels are skipped.
					if (!(uIPanel == null))
					{
						uIPanel.depth += addDepth;
						uIPanel.sortingOrder += addDepth;
					}
				}
			}
		}

		private Transform FindHighlightUI(string path)
		{
			// Only the last path segment is compared; the first active object tagged Tutorial with
			// that exact name is returned, so A/B/Start matches any such object named Start.
			path = path.Trim();
			char[] separator = new char[1] { '/' };
			string[] pathParts = path.Split(separator);
			string targetName = pathParts[pathParts.Length - 1];
			GameObject[] tutorialObjects = GameObject.FindGameObjectsWithTag("Tutorial");
			string objectName = "";
			int index = 0;
			while (index < tutorialObjects.Length)
			{
				objectName = tutorialObjects[index].gameObject.name;
				if (!targetName.Equals(objectName))
				{
					index++;
					continue;
				}
				return tutorialObjects[index].transform;
			}
			return null;
		}

		private void CheckHighlightButton()
		{
			// The panel is handled first. A button is only lifted when its child UIButton is
			// active in the hierarchy; otherwise goalButton is cleared and the touch mask is
			// shown.
			CheckHighlightPanel();
			string highlightButtonPath = currentViewData.highlightButton;
			goalButton = null;
			if (highlightButtonPath != null)
			{
				goalButton = FindHighlightUI(highlightButtonPath);
			}
			if (goalButton != null)
			{
				UIButton componentInChildren = goalButton.GetComponentInChildren<UIButton>();
				if (componentInChildren != null && componentInChildren.gameObject.activeInHierarchy)
				{
					originButtonParent = goalButton.parent;
					goalButton.parent = highlightBtNode;
					highlightBtNode.localPosition = goalButton.localPosition;
					highlightBtNode.localScale = goalButton.localScale;
					goalButton.localPosition = Vector3.zero;
					goalButton.localScale = Vector3.one;
					// A one-shot helper on the UIButton's object routes the next click on it to
					// ToNextStep.
					componentInChildren.gameObject.AddComponent<CommonTutorialHelper>().toNextStep = ToNextStep;
					goalBtPanels = goalButton.GetComponentsInChildren<UIPanel>();
					goalClip = goalButton.GetComponentsInChildren<GAFMovieClip>();
					// GAF clip sprite layers are shifted by the same 125 as the panels.
					ResetGoalBtDepth(125);
					NGUITools.MarkParentAsChanged(goalButton.gameObject);
					goalButton.gameObject.SetActive(value: true);
					ShowTouchMask(show: false);
					// The hand points at the UIButton's world position.
					ShowTutorialHand(componentInChildren.transform.position);
				}
				else
				{
					goalButton = null;
					ShowTouchMask(show: true);
				}
			}
			else
			{
				ShowTouchMask(show: true);
			}
		}

		private void ResetGoalBtDepth(int addDepth)
		{
			if (goalBtPanels != null)
			{
				foreach (UIPanel uIPanel in goalBtPanels)
				{
					if (!(uIPanel == null))
					{
						uIPanel.depth += addDepth;
						uIPanel.sortingOrder += addDepth;
					}
				}
			}
			if (goalClip != null)
			{
				foreach (GAFMovieClip gAFMovieClip in goalClip)
				{
					if (!(gAFMovieClip == null))
					{
						gAFMovieClip.settings.spriteLayerValue += addDepth;
					}
				}
			}
		}

		private float GetBubblePositionFromCharacter(CharacterPosition position)
		{
			// Returns the local y for the teacher and the bubble; any unlisted position falls back
			// to -700.
			switch (position)
			{
			case CharacterPosition.bottom:
				return -580f;
			case CharacterPosition.middle:
				return 0f;
			case CharacterPosition.top:
				return 580f;
			case CharacterPosition.off:
				return -1300f;
			default:
				return -700f;
			}
		}

		private void OnDestroy()
		{
			ResourcesReloadManager.RemoveAllGafMovies(base.gameObject);
		}
	}
}
