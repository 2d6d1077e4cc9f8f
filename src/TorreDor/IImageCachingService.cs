/*
 * Sprite lookup by id, with a separate fallback picture.
 */
using UnityEngine;

namespace TorreDor
{
	public interface IImageCachingService
	{
		Sprite GetImage (string id);
		Sprite GetFallbackPicture ();
	}
}
