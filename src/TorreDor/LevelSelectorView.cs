/*
 * Empty Unity component with no fields or behaviour of its own.
 */
using UnityEngine;
using Alsanor.Strange;

namespace TorreDor {
	public class LevelSelectorView : MonoBehaviour {}
}
