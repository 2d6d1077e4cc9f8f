/*
 * Timed list of merge steps, each with a time and a type id, walked by an index with a running
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorreDor
{
    public class DelayedMerging : Hex4Component {
        public IList<MergeStep> steps = new List<MergeStep>();
        public int currentStepIndex = 0;
        public float currentTime = 0;

        /// <summary>
        /// Returns null once the index passes the last step, including on an empty list.
        /// </summary>
        public MergeStep currentStep {
            get {
                if(currentStepIndex >= steps.Count)
                    return null;
                return steps[currentStepIndex];
            }
        }

        public void AddStep(float time, string typeId) {
            steps.Add(new MergeStep {
                time = time, typeId = typeId
            });
        }

        /// <summary>
        /// Increments first, so after the last step it returns null.
        /// </summary>
        public MergeStep AdvanceToNextStep() {
            currentStepIndex++;
            return currentStep;
        }

    }

    public class MergeStep {
        public float time;
        public string typeId;
    }
}
