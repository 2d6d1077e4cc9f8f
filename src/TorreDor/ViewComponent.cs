/*
 * Links an entity to its prefab id and its component view.
 */
using UnityEngine;

namespace TorreDor {
	public class ViewComponent : Hex4Component {
		public string prefabId { get; set; }
		public IComponentView view { get; set; }
    }
}
