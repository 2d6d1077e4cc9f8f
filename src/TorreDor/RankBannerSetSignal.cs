/*
 * Signal that passes one string argument to each bound listener.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
	public class RankBannerSetSignal : Signal<string> {}
}
