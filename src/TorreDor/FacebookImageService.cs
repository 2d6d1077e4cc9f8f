/*
 * Downloads 128x128 profile pictures for the local player and for every friend playing the game.
 * Each picture is stored in the image cache under that user's imageId. Each download runs as its
 * own coroutine, and each successful store raises onImageUpdate once.
 */
using System.Collections;
using System.Text;
using UnityEngine;

namespace TorreDor
{
	[RequireComponent(typeof(ImageCachingService))]
	[RequireComponent(typeof(FacebookService))]
	public class FacebookImageService : MonoBehaviour
	{
		public event System.Action onImageUpdate = () => { };
		private static readonly Vector2 FACEBOOK_IMAGE_SIZE = new Vector2(128, 128);

		private ImageCachingService _imageCachingService;
		private FacebookService _facebookService;

		private void Awake()
		{
			_facebookService = GetComponent<FacebookService>();
			_imageCachingService = GetComponent<ImageCachingService>();
		}

		public void LoadAllPictures()
		{
			Log.Info("FACEBOOK : LOADING USER PICTURES ...");

			// FacebookService calls this when basic data updates, and myself must be set by then
			// or this line throws.
			LoadPicture(_facebookService.myself.facebookId);

			for (int i = 0; i < _facebookService.usersPlayingGame.Count; i++)
			{
				LoadPicture(_facebookService.usersPlayingGame[i].facebookId);
			}

			Log.Info("FACEBOOK : LOADING USER PICTURES DONE");
		}

		private void LoadPicture(string facebookId)
		{
			// The current access token goes into the query, so a current token must exist.
			var url = string.Format("https://graph.facebook.com/{0}/picture?width={1}&height={2}&access_token={3}", facebookId, (int)FACEBOOK_IMAGE_SIZE.x, (int)FACEBOOK_IMAGE_SIZE.y, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);

			StartCoroutine(LoadPictureEnumerator(url,
			                                     (byte[] imageData) =>
			{
				// A body under 300 bytes is treated as an error reply rather than an image and is
				// logged as text.
				if (imageData.Length < 300)
				{
					Log.Info("FACEBOOK : Received invalid image from facebook,  id=" + facebookId + ", size=" + imageData.Length + ", content=" + System.Text.Encoding.Default.GetString(imageData));
					return;
				}

				FacebookUser user;

				// A user who has since been removed, for example because Logout cleared the
				// dictionary, is skipped.
				if (_facebookService.users.TryGetValue(facebookId, out user))
				{
					_imageCachingService.AddImage(user.imageId, imageData);
					onImageUpdate();
				}
			}));
		}

		private IEnumerator LoadPictureEnumerator(string url, System.Action<byte[]> callback)
		{
			using (var www = new WWW(url))
			{
				yield return www;

				callback(www.bytes);
			}
		}
    }
}
