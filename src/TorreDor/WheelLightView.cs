/*
 * Marks a wheel light with the color it stands for.
 */
using UnityEngine;

namespace TorreDor
{
	public class WheelLightView : MonoBehaviour
	{
		public ColorId color;
    }
}
