/*
 * Marks a level node of an event map with the face (look) its level node takes: the index of the
 * event map view's level node template.
 */
using UnityEngine;

namespace TorreDor
{
    public class EventLevelViewSurface : MonoBehaviour
    {
        public int FaceType;
    }
}
