/*
 * Moves a given prefab's transform under this component's game object.
 */
using UnityEngine;

public class PrefabPoolCompnnet : MonoBehaviour {

	public void ChangeParentToPrefabPoolComponent(GameObject prefab) {
		prefab.transform.SetParent(this.transform);
	}
}
