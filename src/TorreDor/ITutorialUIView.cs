/*
 * Shows text at a CharacterPosition, and ShowTeacherAtPosition takes a completion callback.
 * refreshLastStep and delay are settable, so the mediator can swap them.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
	public interface ITutorialUIView : IWireableView, IMediatableView
	{
        TutorialViewData currentViewData{get;set;}
		void Show (string text, CharacterPosition position);
		void Hide ();
        Action refreshLastStep {get;set;}
        float delay{get;set;}
        void RefreshTutorial(TutorialViewData data);
        void ShowTeacherAtPosition(CharacterPosition position, Action callback);
	}
}
