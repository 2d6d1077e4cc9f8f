/*
 * Turns wheel lights on and off by the color each light carries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class WheelLightsCollectionView : MonoBehaviour
    {
		public WheelLightView[] lights;

		/// <summary>
		/// Counts lights, not distinct colors.
		/// </summary>
		public int colorCount {
			get { return lights.Length; }
		}

		public void Reset()
		{
            foreach (WheelLightView view in lights)
            {
                view.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// Turns on every light of that color and leaves the others unchanged.
		/// </summary>
		public void ActivateColor(ColorId colorId)
		{
			foreach (WheelLightView view in lights)
			{
				if (view.color == colorId)
				{
					view.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Reverse of what the name suggests: lights for colors still remaining are hidden and the
		/// rest are shown, so with only Red remaining, every light that is not red is on.
		/// </summary>
		public void SetRemainingColors(List<ColorId> remainColors)
		{
			foreach (WheelLightView view in lights)
			{
				if (remainColors.Contains(view.color))
				{
					view.gameObject.SetActive(false);
				}
				else
				{
					view.gameObject.SetActive(true);
				}

			}
		}
	}
}
