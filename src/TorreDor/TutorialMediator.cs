/*
 * Reacts to in-game tutorial signals. A shown step greys the background to half brightness and
 * animates the helping hand through the step's points, or hides the hand when there are none.
 * Hiding the tutorial restores a white background, and any UI update outside the input and
 * companion-activation phases hides the hand.
 */
using Alsanor.Strange.Mediators;
using Alsanor.Utils.Math;

namespace TorreDor
{
	public class TutorialMediator : Mediator<ITutorialView>
	{
		private IMediatableView _companionView;

		private IMediatableView _tutorialView;

		[Inject]
		public IGamePhases phases { get; set; }

		[Inject]
		public ShowTutorialStepSignal showTutorialStep { get; set; }

		[Inject]
		public HideTutorialSignal hideTutorial { get; set; }

		[Inject]
		public UpdateGameUISignal updateGameUI { get; set; }

		[Inject]
		public SetBackgroundColorSignal setBackgroundColor { get; set; }

		public override void OnRegister()
		{
			showTutorialStep.AddListener(ShowTutorialStep);
			hideTutorial.AddListener(HideTutorial);
			updateGameUI.AddListener(UpdateUI);
			base.OnRegister();
		}

		public override void OnRemove()
		{
			showTutorialStep.RemoveListener(ShowTutorialStep);
			hideTutorial.RemoveListener(HideTutorial);
			updateGameUI.RemoveListener(UpdateUI);
			base.OnRemove();
		}

		private void ShowTutorialStep(TutorialViewData data)
		{
			setBackgroundColor.Dispatch(new Vector4<float> { r = 0.5f, g = 0.5f, b = 0.5f, a = 1f });
			// helpingHand must not be null here; an empty list hides the hand.
			if (data.helpingHand.Count > 0)
			{
				view.AnimateHelpingHand(data.helpingHand);
			}
			else
			{
				view.HideHelpingHand();
			}
		}

		private void HideTutorial()
		{
			setBackgroundColor.Dispatch(new Vector4<float> { r = 1f, g = 1f, b = 1f, a = 1f });
			view.HideHelpingHand();
		}

		private void UpdateUI()
		{
			PhaseType currentType = phases.currentType;
			if (currentType != PhaseType.ReceivingInput && currentType != PhaseType.ActivatingCompanion)
			{
				view.HideHelpingHand();
			}
		}
	}
}
