/*
 * Holds an avatar item plus the placement of its tip and tip arrow.
 */
using UnityEngine;

namespace TorreDor
{
	public class ItemData : MonoBehaviour
	{
		[HideInInspector]
		public AvatarItem itemData;

		public Vector3 tipPositon;

		public Vector3 tipArrowPosition;

		public Vector3 tipArrowScale;
	}
}
