/*
 * A context view that exposes an IHeadlessHex4Context and a public Awake method.
 */
using UnityEngine;
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IHeadlessContextView : IContextView, IMediatableView
	{
		IHeadlessHex4Context context { get; }
		void Awake();
	}
}
