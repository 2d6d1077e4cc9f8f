/*
 * Holds the ordered steps of one tutorial, loaded from the "steps" JSON collection, and a cursor
 * over them. The cursor starts at -1, meaning not yet started. IncrementStep moves it forward, and
 * GetCurrentStep returns the step under it, or null outside the range. Update resets the cursor,
 * so reloading restarts the tutorial.
 */
using Alsanor.Foundation.Json;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class Tutorial : ITutorial, IUpdateable
    {
        private List<TutorialStep> _steps = new List<TutorialStep>();
        private int _stepIndex;
        #region ITutorial implementation
        public bool isActive {
            get
            {
                // Active while the tutorial has steps and is either not started or on a real step;
                // once the cursor passes the last step, it turns inactive.
                return hasSteps && (GetCurrentStep() != null || _stepIndex == -1);
            }
        }
        public bool hasSteps
        {
            get
            {
                return _steps.Count > 0;
            }
        }
        public int stepIndex
        {
            get
            {
                return _stepIndex;
            }
        }
        public int currentMoveNum { get; set; }
        public bool touchToContinue
        {
            get
            {
                TutorialStep step = this.GetCurrentStep();
                return step != null ? step.touchToContinue : false;
            }
        }
        #endregion
        #region IUpdateable implementation
        public void Update(JSONNode data)
        {
            Reset();

            _steps.Clear();
            var items = data.GetCollection("steps");
            foreach (JSONNode node in items)
            {
                TutorialStep level = new TutorialStep();
                level.Update(node);
                _steps.Add(level);
            }
        }
        #endregion
        #region ITutorial implementation

        public bool IncrementStep()
        {
            _stepIndex += 1;
            // With three steps, calls move the cursor from -1 to 0, 1 and 2, returning true each
            // time, then to 3, returning false, where IsTutorialEnd becomes true.
            return _stepIndex < _steps.Count;
        }

        public TutorialStep GetCurrentStep()
        {
            TutorialStep step = null;
            if (hasSteps && _stepIndex > -1 && _stepIndex < _steps.Count)
            {
                step = _steps[_stepIndex];
            }
            return step;
        }

        public void Reset()
        {
            _stepIndex = -1;
        }

        /// <summary>
        /// if step over, return true
        /// </summary>
        /// <returns></returns>
        public bool IsTutorialEnd() {
            if (_stepIndex >= _steps.Count) {
                return true;
            } else {
                return false;
            }
        }

        #endregion
    }
}
