/*
 * An ILocalizationService that ignores language and config data and returns an empty string for
 * every lookup.
 */
namespace TorreDor
{
	public class HeadlessLocalizationService:ILocalizationService
	{
		public void SetLanguage(string languageIsoCode)
		{
		}

		public string GetText(string key, params object[] values)
		{
			return "";
		}

		public string GetText(LocalizationService.LocalizationKey key, int amount,params object[] values)
		{
			return "";
		}

		public void SetDataFromConfig(string dic)
		{
		}
	}
}
