/*
 * Shows a colour-coded bomb whose inner transform turns to face one of six directions and whose
 * label shows a countdown. Initial resets the rotations and scale, UpdateColor picks the sprite,
 * Rotate turns the inner transform, CountDown updates the text, and Dissolve shrinks the bomb
 * away. The first Rotate after Initial snaps into place. Later ones animate for 0.3 s and return
 * that time so the caller can wait for them.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace TorreDor {
    public class CannonCountDownBombView : ComponentEventReceiverBase {
        const float ROTATION_DURATION = 0.3f;
        /// <summary>
        /// Target z angles indexed by direction; for example, direction 3 points to 180 degrees.
        /// </summary>
        static readonly float[] _angles = new float[] { 0f, -63f, -117f, 180f, -243f, 63f };

        public SpriteRenderer spriteRenderer;
        public Sprite[] sprites;
        public TextMeshPro textMesh;
        public Transform rotateTrans;
        int _color;
        bool _initialized;

        public override float OnEvent(ItemEvents.Event itemEvent) {
            float delay = 0f;

            switch (itemEvent.id) {
                case ItemEventId.Initial:
                    _initialized = false;
                    transform.rotation = Quaternion.identity;
                    rotateTrans.transform.rotation = Quaternion.identity;
                    transform.localScale = Vector3.one;
                    break;
                case ItemEventId.UpdateColor:
                    // The colour id is used as an index into sprites, so the sprites must be
                    // ordered to follow ColorId.
                    _color = (int)((ColorId)itemEvent.options["color"]);
                    spriteRenderer.sprite = sprites[_color];
                    break;
                case ItemEventId.Rotate:
                    int direction = (int)itemEvent.options["direction"];

                    // Before the first rotation the duration is 0, so the coroutine skips its loop
                    // and sets the angle at once.
                    delay = _initialized ? 0.3f : 0f;
                    StartCoroutine(AnimateRotationCoroutine(_angles[direction], delay));

                    _initialized = true;
                    break;
                case ItemEventId.Dissolve:
                    // Only a Dissolve whose options contain "delay" hides the bomb. It does so 0.5
                    // s later, whatever that option's value.
                    if (itemEvent.options.ContainsKey("delay")) {
                        StartCoroutine(ScaleToZero(0.5f));
                    }
                    break;
                case ItemEventId.CountDown:
                    if (itemEvent.options.ContainsKey("count_down")) {
                        int countDown = (int)itemEvent.options["count_down"];
                        textMesh.text = countDown.ToString();

                    }
                    break;
            }

            return delay;
        }

        IEnumerator AnimateRotationCoroutine(float targetAngle, float duration) {
            float startAngle = rotateTrans.transform.rotation.eulerAngles.z;

            float currentTime = 0f;
            while (currentTime < duration) {
                // LerpAngle takes the shorter way round. From 180 to -243 it turns by -63 degrees
                // and ends at 117, which is the same direction as -243.
                float theta = Mathf.LerpAngle(startAngle, targetAngle, currentTime / duration);
                rotateTrans.transform.rotation = Quaternion.Euler(0f, 0f, theta);

                currentTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Sets the exact target after the loop, since the last step can land short of it.
            rotateTrans.transform.rotation = Quaternion.Euler(0f, 0f, targetAngle);
        }

        IEnumerator ScaleToZero(float delay) {
            yield return new WaitForSeconds(delay);

            transform.localScale = Vector3.zero;
        }
    }

}
