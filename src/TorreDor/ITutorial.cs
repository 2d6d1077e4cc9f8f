/*
 * The step fields are get-only, so through this interface progress changes only via IncrementStep,
 * Reset or Update; IncrementStep returns a bool.
 */
namespace TorreDor
{
    public interface ITutorial : IUpdateable
    {
        bool isActive { get; }
        bool hasSteps { get; }
        bool touchToContinue { get; }
        int stepIndex { get; }

		int currentMoveNum{get;set;}

        TutorialStep GetCurrentStep();

        bool IncrementStep();

        void Reset();

        bool IsTutorialEnd();
    }
}
