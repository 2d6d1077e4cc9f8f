/*
 * Keeps a row of staged objective icons matched to a progress list, using the same mark-and-sweep
 * as the other collection view. InitIcons marks all icons unused, then either shows the boss bar
 * for a single boss objective or updates or creates an icon per entry. Each update first plays the
 * icon's objective animation with the new value. Unmatched icons are destroyed, and the row is
 * laid out centred with every icon drawn at 80% scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class ObjectiveCollectionView_New : MonoBehaviour
    {
        public GameObject objectiveIconPrefab;
        public float[] distanceBetweenIcons;
        public BossProgressView bossProgressView;
        public bool showObjectiveFailedIcon;

        public void InitIcons(IList<ObjectiveProgress> progress, bool animate = false)
        {
            unusedObjectives.Clear();
            unusedObjectives.AddRange(objectivesToDisplay);
            // With a single boss objective no icon is touched, so all existing icons are swept
            // away below.
            if (bossProgressView != null && progress.Count == 1 && progress[0].isBossObjective)
            {
                NGUITools.SetActive(bossProgressView.gameObject, true);
                bossProgressView.UpdateProgress(progress[0]);
            }
            else
            {
                if (bossProgressView != null)
                {
                    NGUITools.SetActive(bossProgressView.gameObject, false);
                }
                foreach (ObjectiveProgress op in progress)
                {
                    // Passes the remaining count; boss or label-hidden entries get no number.
                    AddOrUpdateIcon(op.objectives, op.target - op.collected, animate, op.isComplete, op.isBossObjective || op.isHideLabel);
                }
            }
            RemoveUnusedObjectives();
            LayoutObjectiveIcons();
        }

        void RemoveUnusedObjectives()
        {
            // The list entry is removed at once so the layout skips the icon, while Unity finishes
            // destroying the object at the end of the frame.
            for (int i = 0; i < unusedObjectives.Count; i++)
            {
                var unusedObjective = unusedObjectives[i];
                Destroy(unusedObjective.gameObject);
                objectivesToDisplay.Remove(unusedObjective);
            }
            unusedObjectives.Clear();
        }

        void AddOrUpdateIcon(IList<string> icons, int value, bool animate, bool objectiveReached, bool hideLabel = false)
        {
            var objectiveView = FindIcon(icons);
            if (objectiveView == null)
            {
                var go = NGUITools.AddChild(gameObject, objectiveIconPrefab);
                objectiveView = go.GetComponent<ObjectiveViewStage>();
                objectiveView.SetSprites(icons);
                objectivesToDisplay.Add(objectiveView);
            }
            
            // The animation is triggered before SetValue, so it receives the new value while the
            // icon still holds its previous state.
            objectiveView.PlayObjectiveAnimation(value);
                
            objectiveView.SetValue(value, animate, hideLabel);
            objectiveView.SetCheckmarkVisible(objectiveReached);
            // Shown only when the option is on and the objective is unreached.
            objectiveView.SetObjectiveFailedVisible(showObjectiveFailedIcon
                ? !objectiveReached
                : false);

            // Keeps the matched icon out of the sweep.
            unusedObjectives.Remove(objectiveView);
        }

        /// <summary>
        /// Matching ignores order: the lengths must be equal and each of the icon's sprite names
        /// must be in the request. Returns the first match, or null.
        /// </summary>
        ObjectiveViewStage FindIcon(IList<string> icons)
        {
            for (int i = 0; i < objectivesToDisplay.Count; i++)
            {
                var elem = objectivesToDisplay[i];
                var isMatch = true;
                if (elem.spriteNames.Count == icons.Count)
                {
                    for (int j = 0; j < elem.spriteNames.Count; j++)
                    {
                        var itemIcon = elem.spriteNames[j];
                        if (!icons.Contains(itemIcon))
                        {
                            isMatch = false;
                            break;
                        }
                    }
                }
                else
                {
                    isMatch = false;
                }

                if (isMatch)
                {
                    return elem;
                }
            }
            return null;
        }

        private void LayoutObjectiveIcons()
        {
            // Spacing is indexed by icon count, clamped to the last entry, with 30 when the array
            // is empty.
            float distance = objectivesToDisplay.Count < distanceBetweenIcons.Length ? distanceBetweenIcons[objectivesToDisplay.Count]
                : distanceBetweenIcons.Length > 0 ? distanceBetweenIcons[distanceBetweenIcons.Length - 1] : 30;
            float totalDistance = -distance;
            const float scale = 0.8f;
            // Each icon takes 0.8 × (width + spacing) of horizontal room; for example, width 100
            // and spacing 20 take 96.
            for (int i = 0; i < objectivesToDisplay.Count; i++)
            {
                var objectiveView = objectivesToDisplay[i];
                UISprite sprite = objectiveView.GetComponent<UISprite>();
                totalDistance += (sprite.width * scale + distance * scale);
            }
            float initX = -(totalDistance / 2);
            for (int i = 0; i < objectivesToDisplay.Count; i++)
            {
                var objectiveView = objectivesToDisplay[i];
                UISprite sprite = objectiveView.GetComponent<UISprite>();
                var spriteTransform = sprite.transform;
                var localPos = spriteTransform.localPosition;
                localPos.x = initX + sprite.width*scale / 2;
                spriteTransform.localPosition = localPos;
                initX += (sprite.width * scale + distance*scale);
                // Scales the icon to match the reduced room reserved for it above.
                objectiveView.transform.localScale = new Vector3(scale, scale, 1);
            }
        }

        List<ObjectiveViewStage> objectivesToDisplay = new List<ObjectiveViewStage>();
        List<ObjectiveViewStage> unusedObjectives = new List<ObjectiveViewStage>();
    }
}
