/*
 * Keeps one cleaner object per direction. Rotate shows only the one for the given direction and
 * hides the rest, and Activated fires the Play trigger on that cleaner's Animator two frames
 * later.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor {
    public class CleanerView : ComponentEventReceiverBase {
        public GameObject[] cleaners;

        GameObject curCleaner;

        void Awake() { }

        public override float OnEvent(ItemEvents.Event itemEvent) {
            float delay = 0f;
            switch (itemEvent.id) {
                case ItemEventId.Activated:
                    // Asks the caller to wait one second for the cleaner animation.
                    delay = 1;
                    StartCoroutine(PlayAnimation());
                    break;
                case ItemEventId.Rotate:
                    int direction = (int)itemEvent.options["direction"];
                    curCleaner = cleaners[direction];

                    // The array index is the direction, so the cleaners must be ordered to match
                    // the direction values.
                    for (int i = 0; i < cleaners.Length; ++i) {
                        if (i == direction) {
                            curCleaner = cleaners[i];
                            curCleaner.SetActive(true);
                        } else {
                            cleaners[i].SetActive(false);
                        }
                    }

                    delay = 0f;
                    break;
            }
            return delay;
        }

        IEnumerator PlayAnimation() {
            yield return null;
            yield return null;
            if (curCleaner != null) {
                var animator = curCleaner.GetComponent<Animator>();
                // Clearing the trigger first leaves exactly one pending Play.
                animator.ResetTrigger("Play");
                animator.SetTrigger("Play");
            }
        }

    }
}
