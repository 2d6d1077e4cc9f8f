/*
 * Sends a float to each onFrameUpdate subscriber and has no other member.
 */
using System;
namespace TorreDor
{
	public interface ITickService
	{
		event Action<float> onFrameUpdate;
    }
}
