/*
 * Parameterless signal that Hex4Context.Launch dispatches to start the async init commands.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TorreDor
{
	public class AsyncInitContextSignal : Signal
	{
	}
}
