/*
 * On click, runs any assigned toNextStep callback, then destroys this component so it fires once.
 */
using System;
using UnityEngine;

namespace TorreDor
{
	public class CommonTutorialHelper : UnityEngine.MonoBehaviour
	{
		public Action toNextStep { get; set; }

		private void OnClick()
		{
			if (toNextStep != null)
			{
				toNextStep();
			}
			UnityEngine.Object.Destroy(this);
		}
	}
}
