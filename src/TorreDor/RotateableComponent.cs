/*
 * Marks a child of a piece's view that turns toward the direction the piece shoots in.
 * RotateInShootDirection calls Init to put it back to its resting angle and Rotate to turn it to
 * an angle in degrees around the screen axis.
 */
using UnityEngine;

namespace TorreDor
{
    public class RotateableComponent : MonoBehaviour
    {
        public void Init()
        {
            transform.localRotation = Quaternion.identity;
        }

        public void Rotate(float degrees)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, degrees);
        }
    }
}
