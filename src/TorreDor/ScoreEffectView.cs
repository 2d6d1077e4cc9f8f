/*
 * Effect that shows a score as text, optionally tinted with a color from the options.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace TorreDor
{
    public class ScoreEffectView : EffectView
    {
        public TextMeshPro textMesh;

        public override void Init(IDictionary<string, object> options)
        {
            textMesh.text = ((int)options["score"]).ToString();
            if (options.ContainsKey("color"))
            {
                // The option holds a boxed Color, so it is unboxed first and then converted to
                // Color32.
                this.textMesh.faceColor = (Color32)(Color)options["color"];
            }
        }
    }
}
