/*
 * Fills the objective slots of the event special level popups from the level's objectives.
 */
using System.Collections.Generic;

namespace TorreDor
{
    /// <summary>
    /// Fills objective slots: each shows "collected/target" (or the objective's text), extra slots
    /// are hidden.
    /// </summary>
    internal static class ObjectiveLabels
    {
        public static void Show(List<UILabel> labels, IList<ObjectiveProgress> progress)
        {
            int count = progress == null ? 0 : progress.Count;
            for (int i = 0; i < labels.Count; i++)
            {
                bool visible = i < count;
                if (visible)
                {
                    ObjectiveProgress objective = progress[i];
                    labels[i].text = !string.IsNullOrEmpty(objective.displayText)
                        ? objective.displayText
                        : objective.collected + "/" + objective.target;
                }
                NGUITools.SetActive(labels[i].gameObject, visible);
            }
        }
    }
}
