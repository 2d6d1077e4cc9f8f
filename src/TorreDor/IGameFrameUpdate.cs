/*
 * A per-frame game update that holds phases and a command queue and receives the frame's delta
 * time.
 */
using TorreDor;
using strange.extensions.signal.impl;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface IGameFrameUpdate
	{
		IGamePhases phases { get; set; }
		ICommandQueue commandQueue { get; set; }

		void OnGameFrameUpdate(float deltaTime);
	}
}
