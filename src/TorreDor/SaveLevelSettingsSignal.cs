/*
 * Payload-free StrangeIoC signal; the HUD mediator dispatches it before playing or saving.
 */
using strange.extensions.signal.impl;

namespace TorreDor {
    public class SaveLevelSettingsSignal : Signal {
    }
}
