/*
 * Edit-mode component holding only a manual flag and a prefab path.
 */
using UnityEngine;


namespace TorreDor
{
	[ExecuteInEditMode]
	public class PrefabHelper : MonoBehaviour
	{
		public bool setManually;
		public string prefabPath;
	}
}
