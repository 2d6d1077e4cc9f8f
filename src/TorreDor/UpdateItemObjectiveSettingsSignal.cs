/*
 * StrangeIoC signal carrying one bool; the HUD mediator always dispatches it with false.
 */
using strange.extensions.signal.impl;

namespace TorreDor {
	public class UpdateItemObjectiveSettingsSignal : Signal<bool> {
	} // class UpdateItemObjectiveSettingsSignal
} // namespace TorreDor
