/*
 * Contract for the language tables as read from the config files: Update keeps one language's
 * table and GetSourceByLang gives it back as the text SetDataFromConfig reads.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface ILocalizationSource
    {
        void Update(string key, JSONNode data);

        string GetSourceByLang(string lang);
    }
}
