using System.Collections.Generic;

namespace TorreDor
{
	public class LayerMap : ILayerMap
	{
		// This list must be extended for more layers to work properyl
		// So the layer ids can be connected to the canvas layers

		private IDictionary<LayerId, string> _map = new Dictionary<LayerId, string>();

		public LayerMap()
		{
			_map[LayerId.Fields] = "fields";
			_map[LayerId.Items] = "items";
			_map[LayerId.Covers] = "covers";
		}

		public string Get(LayerId layerId)
		{
			return _map[layerId];
		}
	}
}
