/*
 * An ITickService whose frame update event is never raised.
 */
using System;

namespace TorreDor {
	public class HeadlessTickService : ITickService
	{
		public event Action<float> onFrameUpdate;
	}
}
