/*
 * StrangeIoC signal with no payload, dispatched only to notify its listeners.
 */
using strange.extensions.signal.impl;

namespace TorreDor {
	public class GoBackToEditorSignal : Signal {

	} // class GoBackToEditorSignal
} // namespace TorreDor
