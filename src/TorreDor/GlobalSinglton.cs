/*
 * Keeps one static instance, assigned in Start, whose gameFocused follows the application's focus
 * changes.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace TorreDor
{
	public class GlobalSinglton : MonoBehaviour
	{
		public static GlobalSinglton Instance;

		public bool gameFocused = true;

		private void Start()
		{
			Instance = this;
		}

		void OnApplicationFocus(bool focus)
		{
			gameFocused = focus;
		}
	}
}
