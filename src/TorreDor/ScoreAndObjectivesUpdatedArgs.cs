/*
 * Carries objective progress entries and a completion percentage as plain settable properties for
 * score and objective updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class ScoreAndObjectivesUpdatedArgs : IScoreAndObjectivesUpdatedArgs
    {
        public IList<ObjectiveProgress> progress { get; set; }
        public float completionPercentage { get; set; }
    }
}
