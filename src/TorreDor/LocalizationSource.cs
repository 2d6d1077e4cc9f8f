/*
 * Stores the raw JSON text of each language's localization under its language key and returns it
 * by language, falling back to English.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor 
{
	public class LocalizationSource : ILocalizationSource
	{
		Dictionary<string ,string> _source = new Dictionary<string, string>();

		public Dictionary<string ,string> source { get { return _source; } }

        public void Update(string key, JSONNode data)
        {
            source[key] = data.ToString();
        }

        public string GetSourceByLang(string lang)
        {
            if (source.ContainsKey(lang))
            {
                return source[lang];
            }
            else
            {
                // If "en" was never loaded, this indexer throws KeyNotFoundException.
                return source["en"];
            }
           
        }
    }
}
