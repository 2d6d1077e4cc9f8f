/*
 * On start, shows either the Japanese or the English child object and adds a _jp or _en suffix to
 * the sprite name. Japanese is chosen only when the shared font container reports language "jp",
 * and a missing container counts as English.
 */
using UnityEngine;

namespace TorreDor {
	public class LocalizationSprite : MonoBehaviour {
		public string sprite_key;
		public GameObject sprite_en;
		public GameObject sprite_jp;

		void Start() {
			bool isJp = (LocalFontContainer.Instance == null ? "": LocalFontContainer.Instance.language) == "jp";
			if (sprite_en != null) {
				sprite_en.SetActive (!isJp);
			}
			if (sprite_jp != null) {
				sprite_jp.SetActive (isJp);
			}

			if (!string.IsNullOrEmpty (sprite_key)) {
				UISprite sprite = GetComponent<UISprite> ();
				if (sprite != null) {
					sprite.spriteName = sprite_key + (isJp ? "_jp" : "_en");
				}
			}
		}

	}
}
