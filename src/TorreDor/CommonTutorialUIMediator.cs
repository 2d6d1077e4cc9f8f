/*
 * Bridges tutorial signals and the common tutorial view. A show-step signal hands the step data to
 * the view, whose refresh callback sends the teacher to the step's position; once that move
 * finishes, the localized step text is shown and the step's named special method runs. The view's
 * next-step callback dispatches the common tutorial signal with an empty string, and the hide
 * signal hides the view. Listeners and callbacks added in OnRegister are removed in OnRemove, so
 * the two must stay paired.
 */
#define SHOW_LOG
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
	public class CommonTutorialUIMediator : Mediator<ICommonTutorialUIView>
	{
		[Inject]
		public ShowCommonTutorialStepSignal showTutorialStep { get; set; }

		[Inject]
		public HideCommonTutorialSignal hideTutorial { get; set; }

		[Inject]
		public ILocalizationService localizationService { get; set; }

		[Inject]
		public CommonTutorialSignal commonTutorialSignal { get; set; }

		[Inject]
		public IUser user { get; set; }

		private Action characterReachedPosition;

		public override void OnRegister()
		{
			base.OnRegister();
			showTutorialStep.AddListener(Show);
			hideTutorial.AddListener(HideTutorial);
			// characterReachedPosition holds only OnCharacterReachedPosition and is handed to the
			// view as the completion callback in RefreshLastStep.
			characterReachedPosition = (Action)Delegate.Combine(characterReachedPosition, new Action(OnCharacterReachedPosition));
			view.refreshLastStep = (Action)Delegate.Combine(view.refreshLastStep, new Action(RefreshLastStep));
			view.toNextStep = (Action)Delegate.Combine(view.toNextStep, new Action(ToNextStep));
		}

		public override void OnRemove()
		{
			base.OnRemove();
			showTutorialStep.RemoveListener(Show);
			hideTutorial.RemoveListener(HideTutorial);
			// Removing with a fresh Action works because delegates to the same method on the same
			// target compare equal.
			characterReachedPosition = (Action)Delegate.Remove(characterReachedPosition, new Action(OnCharacterReachedPosition));
			view.refreshLastStep = (Action)Delegate.Remove(view.refreshLastStep, new Action(RefreshLastStep));
			view.toNextStep = (Action)Delegate.Remove(view.toNextStep, new Action(ToNextStep));
		}

		private void OnGameEnded()
		{
			view.Hide();
		}

		private void Show(TutorialViewData data)
		{
			view.RefreshTutorial(data);
		}

		/// <summary>
		/// Names come from the step data: AvatarCoin adds five puzzles to the user's page data,
		/// DisableDrag and EnableDrag toggle the drag component on avatar grid item 4001, and any
		/// other name is only logged.
		/// </summary>
		private void ExcuteSpecialMethod(string method)
		{
			switch (method)
			{
			case "AvatarCoin":
				for (int i = 0; i < 5; i++)
				{
					user.myPageData.AddPuzzleNum();
				}
				break;
			case "DisableDrag":
				Transform trans = view.FindTransform("AvatarScreen(Clone)/AvatarScreenPortrait(Clone)/Foreground/scale/StateController/AvatarHorizontal/AvatarScrollView/AvatarGrid/4001");
				if (trans != null)
				{
					trans.gameObject.GetComponent<UIDragScrollView>().enabled = false;
				}
				break;
			case "EnableDrag":
				trans = view.FindTransform("AvatarScreen(Clone)/AvatarScreenPortrait(Clone)/Foreground/scale/StateController/AvatarHorizontal/AvatarScrollView/AvatarGrid/4001");
				if (trans != null)
				{
					trans.gameObject.GetComponent<UIDragScrollView>().enabled = true;
				}
				break;
			default:
				UnityLogHandler.Log(string.Concat("[Warning] undefined special method ： " ,method));
				break;
			}
		}

		private void ToNextStep()
		{
			commonTutorialSignal.Dispatch("");
		}

		private void RefreshLastStep()
		{
			view.ShowTeacherAtPosition(view.currentViewData.position, characterReachedPosition);
		}

		private void OnCharacterReachedPosition()
		{
			if (view.currentViewData != null && view.currentViewData.text != null)
			{
				string tutorialText = localizationService.GetText(view.currentViewData.text, Array.Empty<object>());
				view.Show(tutorialText, view.currentViewData.position);
				// Runs after the text is shown; a null specialMethod falls through to the default
				// case and logs a warning.
				if (view.currentViewData != null)
					ExcuteSpecialMethod(view.currentViewData.specialMethod);
			}
		}

		private void HideTutorial()
		{
			view.Hide();
		}
	}
}
