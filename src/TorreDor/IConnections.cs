/*
 * Records per-layer links from one index to another and reads back the linked index for a given
 * one.
 */
namespace TorreDor
{
    public interface IConnections
    {
        void AddConnection(LayerId layerId, int from, int to);
        int GetConnection(LayerId layerId, int index);
    }
}
