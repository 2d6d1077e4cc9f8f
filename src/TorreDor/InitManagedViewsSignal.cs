/*
 * Declares a StrangeIoC signal that dispatches an IUIRootView array to listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class InitManagedViewsSignal : Signal<IUIRootView[]>
	{
	}
}
