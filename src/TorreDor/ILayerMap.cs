/*
 * A lookup from a LayerId to a string.
 */
namespace TorreDor
{
    public interface ILayerMap
    {
		string Get(LayerId layerId);
    }
}
