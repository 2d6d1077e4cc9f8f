/*
 * Fades the child sprite's alpha from 1 toward 0 by 4 per second (about 0.25 s) while enabled,
 * then disables itself; Reset makes the sprite opaque and disables the component.
 */
using UnityEngine;

namespace TorreDor {
    public class NormalGermAlphaAnimation : MonoBehaviour {
        SpriteRenderer sp;
        Color c;

        float alpha = 1f;
        float alphaStep = 4f;

        public void Reset() {
            alpha = 1f;
            alphaStep = 4f;
            enabled = false;

            if (sp == null) {
                sp = GetComponentInChildren<SpriteRenderer>();
                if (sp != null) enabled = false;
            }

            if (sp != null)
                sp.color = new Color(1f, 1f, 1f, 1f);
        }

        void Update() {
            if (sp == null) {
                sp = GetComponentInChildren<SpriteRenderer>();
                // The frame that first finds the sprite disables the component without fading, so
                // a fade only starts when it is enabled again after that.
                if (sp != null)
                    enabled = false;
                return;
            }

            // This check runs before the decrement, so the frame that disables the component still
            // writes the clamped alpha of 0.
            if (alpha < .000001f) {
                enabled = false;
            }

            alpha = Mathf.Max(0, alpha - (alphaStep * Time.deltaTime));
            c = sp.color;
            c.a = alpha;
            sp.color = c;
        }
    }
}
