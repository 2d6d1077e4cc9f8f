/*
 * A title whose letters stand on an arc: SetText lays one label per letter along a circle of
 * radius, spacing apart, centred on the object and each turned to the circle. The letter labels
 * are copies of labelPrefab (or plain labels without one) and are kept for reuse: RecycleLabel
 * puts them away, and SetText does so before laying the new text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class CurveLabel : MonoBehaviour
    {
        public UILabel labelPrefab;
        public float radius = 600f;
        public float spacing = 40f;

        private readonly List<UILabel> _letters = new List<UILabel>();
        private readonly List<UILabel> _spare = new List<UILabel>();

        public void SetText(string value)
        {
            RecycleLabel();
            string text = value ?? "";
            int count = text.Length;
            for (int i = 0; i < count; i++)
            {
                UILabel letter = TakeLetter();
                letter.text = text[i].ToString();

                // Angle of the letter from the top of the circle, in radians; the middle letter is
                // at 0.
                float angle = (i - (count - 1) * 0.5f) * spacing / radius;
                Transform t = letter.transform;
                t.localPosition = new Vector3(radius * Mathf.Sin(angle), radius * Mathf.Cos(angle) - radius, 0f);
                t.localRotation = Quaternion.Euler(0f, 0f, -angle * Mathf.Rad2Deg);
                _letters.Add(letter);
            }
        }

        public void RecycleLabel()
        {
            foreach (UILabel letter in _letters)
            {
                if (letter != null)
                {
                    letter.gameObject.SetActive(false);
                    _spare.Add(letter);
                }
            }
            _letters.Clear();
        }

        private UILabel TakeLetter()
        {
            UILabel letter = null;
            while (letter == null && _spare.Count > 0)
            {
                letter = _spare[_spare.Count - 1];
                _spare.RemoveAt(_spare.Count - 1);
            }
            if (letter == null)
            {
                GameObject go;
                if (labelPrefab != null)
                {
                    go = NGUITools.AddChild(gameObject, labelPrefab.gameObject);
                }
                else
                {
                    go = new GameObject("Letter");
                    go.transform.SetParent(transform, false);
                }
                letter = go.GetComponent<UILabel>() ?? go.AddComponent<UILabel>();
            }
            letter.gameObject.SetActive(true);
            return letter;
        }
    }
}
