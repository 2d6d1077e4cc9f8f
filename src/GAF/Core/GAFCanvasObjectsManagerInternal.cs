/*
 * An editor-hidden component allowed only once per object, with empty Start and Update.
 */
using UnityEngine;

namespace GAF.Core
{
	[AddComponentMenu("")]
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	[System.Serializable]
	public class GAFCanvasObjectsManagerInternal : MonoBehaviour 
	{
		void Start () 
		{

		}

		void Update () 
		{
		}
	}
}
