/*
 * Tracks one level objective as a collected count against a target, plus the identifiers it is
 * about. Every constructor starts objectives as an empty list, and the typed constructors then add
 * the obstacle type's lowercase name or the sprite id of each listed color. isBossObjective is
 * true when that list holds "boss", and isComplete is true once collected reaches target, so a
 * target of 0 counts as complete from the start.
 */
using System.Collections.Generic;

namespace TorreDor
{

    /// <summary>
    /// Objective progress.
    /// </summary>
    public class ObjectiveProgress
    {
        public IList<string> objectives { get; set; }
        /// <summary>
        /// Number of items the player has already collected.
        /// </summary>
        public int collected { get; set; }
        /// <summary>
        /// Target number of items the player has to collect to complete the objective.
        /// </summary>
        public int target { get; set; }
        /// <summary>
        /// TEXT_LEVEL_OBJECTIVE_ITEMS
        /// </summary>
        public string displayText { get; set; }

        public bool isBossObjective => objectives.Contains("boss");
        public bool isHideLabel { get; set; }

        public ObjectiveProgress(int collected, int target)
        {
            objectives = new List<string>();
            this.collected = collected;
            this.target = target;
        }

        public ObjectiveProgress(int collected, int target, ItemTypeId obstacleType) : this(collected, target)
        {
            // Lowercased so that string checks such as isBossObjective can match.
            objectives.Add(obstacleType.ToString().ToLower());
        }

        public ObjectiveProgress(int collected, int target, IList<ColorId> colorTypes, IColors colors) : this(collected, target)
        {
            foreach (var colorType in colorTypes)
            {
                objectives.Add(colors.GetSpriteId(colorType));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ObjectiveProgress"/> is complete.
        /// </summary>
        /// <value><c>true</c> if complete; otherwise, <c>false</c>.</value>
        public bool isComplete { get { return collected >= target; } }
    }
}
