/*
 * Plain holder for a friend's display data: picture sprite, highest level, map position and
 * local-player flag.
 */
using UnityEngine;

namespace TorreDor
{
	public class FacebookUserViewData
	{
		public string facebookId { get; set; }
		public int maxLevelIndex { get; set; }
		public Sprite facebookPicture { get; set; }
		public Vector3 position { get; set; }
		public bool isLocalPlayer { get; set; }
	}
}
