/*
 * Connects tutorial signals to the orientation-aware tutorial view. A show signal passes the step
 * data to the view, whose refresh callback sets the companion character's state, puts the
 * companion at the bottom and sends the teacher to the step position; when the move ends, the
 * localized text is shown. Game end and the hide signal both close the view, and for a Hex
 * companion the hide signal also moves the companion off.
 */
#define SHOW_LOG
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class TutorialUIMediator : OrientatedMediator<ITutorialUIView>
	{
		[Inject]
		public ShowTutorialStepSignal showTutorialStep { get; set; }

		[Inject]
		public HideTutorialSignal hideTutorial { get; set; }

		[Inject]
		public ILocalizationService localizationService { get; set; }

		[Inject]
		public GameEndedSignal gameEnded { get; set; }

		[Inject]
		public ShowCompanionCharacterSignal showCompanionAtPositionSignal { get; set; }

		[Inject]
		public SetCompanionCharacterStateSignal setCharacterStateSignal { get; set; }

		[Inject]
		public ILevel level { get; set; }

		private Action characterReachedPosition;

		public override void OnRegister()
		{
			showTutorialStep.AddListener(Show);
			hideTutorial.AddListener(HideTutorial);
			gameEnded.AddListener(OnGameEnded);
			characterReachedPosition = (Action)Delegate.Combine(characterReachedPosition, new Action(OnCharacterReachedPosition));
			base.OnRegister();
		}

		public override void OnRemove()
		{
			showTutorialStep.RemoveListener(Show);
			hideTutorial.RemoveListener(HideTutorial);
			gameEnded.RemoveListener(OnGameEnded);
			characterReachedPosition = (Action)Delegate.Remove(characterReachedPosition, new Action(OnCharacterReachedPosition));
			base.OnRemove();
		}

		protected override void WireUp()
		{
			ITutorialUIView tutorialView = view;
			tutorialView.refreshLastStep = (Action)Delegate.Combine(tutorialView.refreshLastStep, new Action(RefreshLastStep));
			base.WireUp();
		}

		protected override void TearDown()
		{
			ITutorialUIView tutorialView = view;
			tutorialView.refreshLastStep = (Action)Delegate.Remove(tutorialView.refreshLastStep, new Action(RefreshLastStep));
			base.TearDown();
		}

		private void OnGameEnded()
		{
			view.Hide();
		}

		private void Show(TutorialViewData data)
		{
			view.RefreshTutorial(data);
		}

		private void RefreshLastStep()
		{
			// The companion state is applied and the companion is placed at the bottom before the
			// teacher starts moving.
			setCharacterStateSignal.Dispatch(view.currentViewData.characterState, false);
			showCompanionAtPositionSignal.Dispatch(CharacterPosition.bottom, 0f, null);
			view.ShowTeacherAtPosition(view.currentViewData.position, characterReachedPosition);
		}

		private void OnCharacterReachedPosition()
		{
			// Steps without text show nothing, and unlike the common tutorial mediator this one
			// runs no special method.
			if (view.currentViewData != null && view.currentViewData.text != null)
			{
                string tutorialText = localizationService.GetText(view.currentViewData.text, Array.Empty<object>());
                view.Show(tutorialText, view.currentViewData.position);
			}
		}

		private void HideTutorial()
		{
			view.Hide();
			if (level.companionType == CompanionType.Hex)
			{
				showCompanionAtPositionSignal.Dispatch(CharacterPosition.off, 0f, null);
			}
		}
	}
}
