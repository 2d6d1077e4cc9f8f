/*
 * Play takes no argument, and completion comes back through onAnimationEnd with a bool.
 */
using System;

namespace TorreDor
{
	public interface IStoryPlayer
	{
		void Play();
		event System.Action<bool> onAnimationEnd;
		void Stop();
	}
}
