/*
 * Keeps, for each layer, a one-way map from a board index to a connected index. Every layer gets
 * an empty map on construction and again on Reset, and a lookup with no stored link returns -1.
 */
using strange.extensions.injector.api;
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor
{
	public class Connections : IConnections
	{
		[PostConstruct]
		public void Reset() {
			_connectionMap.Clear();
			foreach(LayerId layerId in EnumUtils.GetValues<LayerId>()) {
				_connectionMap[layerId] = new Dictionary<int, int>();
			}
		}

		private IDictionary<LayerId, IDictionary<int, int>> _connectionMap = new Dictionary<LayerId, IDictionary<int, int>>();

		public Connections() {
			foreach(LayerId layerId in EnumUtils.GetValues<LayerId>()) {
				_connectionMap[layerId] = new Dictionary<int, int>();
			}
		}

		public void AddConnection(LayerId layerId, int from, int to) {
			// A second call for the same from index overwrites the earlier target.
			_connectionMap[layerId][from] = to;
		}

		public int GetConnection(LayerId layerId, int index) {
			var connection = -1;
			if (!_connectionMap[layerId].TryGetValue(index, out connection)) {
				connection = -1;
			}
			return connection;
		}
	}
}
