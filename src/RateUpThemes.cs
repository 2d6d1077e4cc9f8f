/*
 * Both the text and the sprite name are looked up as localization keys, so the icon can differ
 * from one language to another.
 */
using UnityEngine;
using TorreDor;

public class RateUpThemes : MonoBehaviour {
	public UISprite rateUpThemeIcon;
	public UILabel rateUpThemeText;

	public void InitRateUpThemesView(string text, string iconName) {
		ILocalizationService localizationService = ModelInstance.Instance.localizationService;
		this.rateUpThemeText.text = localizationService.GetText (text);
		this.rateUpThemeIcon.spriteName = localizationService.GetText (iconName);
	}
}
