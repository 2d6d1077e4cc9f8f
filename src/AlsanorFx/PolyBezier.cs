/*
 * A path made of Bezier segments joined end to end. The nodes run anchor, control, control, anchor,
 * control, control, anchor ...; each cubic segment shares its end anchor with the next one. When the node
 * count does not fill the last segment, that segment uses the nodes left (a straight line for two, a
 * quadratic curve for three). Nodes are world positions.
 */
using UnityEngine;

namespace AlsanorFx
{
    public class PolyBezier : MonoBehaviour
    {
        public Vector3[] nodes = new Vector3[0];

        private int SegmentCount
        {
            get { return nodes == null || nodes.Length < 2 ? 0 : (nodes.Length - 1 + 2) / 3; }
        }

        /// <summary>
        /// The point at progress t (0 = first node, 1 = last node); the segments share the range equally
        /// and t is clamped to it.
        /// </summary>
        public Vector3 Evaluate(float t)
        {
            if (nodes == null || nodes.Length == 0)
            {
                return transform.position;
            }
            int segments = SegmentCount;
            if (segments == 0)
            {
                return nodes[0];
            }
            t = Mathf.Clamp01(t);
            float scaled = t * segments;
            int segment = Mathf.Min((int)scaled, segments - 1);
            float local = scaled - segment;

            int first = segment * 3;
            int last = Mathf.Min(first + 3, nodes.Length - 1);
            return DeCasteljau(first, last - first, local);
        }

        // The point of the Bezier curve over nodes[first .. first + degree] at u.
        private Vector3 DeCasteljau(int first, int degree, float u)
        {
            Vector3[] points = new Vector3[degree + 1];
            for (int i = 0; i <= degree; i++)
            {
                points[i] = nodes[first + i];
            }
            for (int level = degree; level > 0; level--)
            {
                for (int i = 0; i < level; i++)
                {
                    points[i] = Vector3.Lerp(points[i], points[i + 1], u);
                }
            }
            return points[0];
        }
    }
}
