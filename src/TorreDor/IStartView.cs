/*
 * The fade callbacks are plain Action properties, not events, so any holder can replace or invoke
 * them.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IStartView : IWireableView, IMediatableView 
    {
		System.Action onFadeInDone { get; set; }
		System.Action onFadeOutDone { get; set; }

		void OnDelete ();
		void StartAnim(int maxLevel);
    }
}
