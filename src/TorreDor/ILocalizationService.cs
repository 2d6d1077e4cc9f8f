/*
 * Contract for text lookup: GetText gives the translated text for a key, formatted with the
 * values; SetDataFromConfig loads the key/text table of the current language.
 */
namespace TorreDor
{
    public interface ILocalizationService
    {
        string GetText(string key, params object[] values);

        void SetDataFromConfig(string config);
    }
}
