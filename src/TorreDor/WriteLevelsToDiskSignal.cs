/*
 * StrangeIoC signal that hands one list of ints to every listener when dispatched.
 */
using strange.extensions.signal.impl;
using System.Collections.Generic;

namespace TorreDor {
	public class WriteLevelsToDiskSignal : Signal<List<int>>  {

	} // class WriteLevelsToDiskSignal
} // namespace TorreDor
