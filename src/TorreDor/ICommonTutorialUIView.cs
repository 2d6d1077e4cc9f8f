/*
 * Contract for the shared tutorial overlay. It holds the current TutorialViewData, shows text at a
 * CharacterPosition or hides, and refreshes from new data. Callers assign refreshLastStep and
 * toNextStep actions and a delay, and FindTransform resolves a path to a Transform.
 */
using System;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ICommonTutorialUIView : IMediatableView
    {
        TutorialViewData currentViewData { get; set; }

        void Show(string text, CharacterPosition position);
        void Hide();

        Action refreshLastStep { get; set; }
        Action toNextStep { get; set; }
        float delay { get; set; }

        void RefreshTutorial(TutorialViewData data);
        void ShowTeacherAtPosition(CharacterPosition position, Action callback);
        Transform FindTransform(string path);
    }
}
