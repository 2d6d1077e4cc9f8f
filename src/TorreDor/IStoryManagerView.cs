/*
 * onAnimationFineshed passes a bool, Play takes the story as a string, and Stop and OnEsc take
 * nothing.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{ 
	public interface IStoryManagerView : IWireableView, IMediatableView
	{
		event Action<bool> onAnimationFineshed;
		event Action onApplicationQuit;
		void Play(string story);
		void Stop();
		void OnEsc ();
	}
}
