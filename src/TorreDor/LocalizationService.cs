/*
 * Holds a map from keys to text and returns the text for a key, formatted with any arguments; a
 * missing key comes back as the key itself. SetDataFromConfig replaces the map with parsed JSON.
 * GetData reads a language file from Configuration/, falling back to en, and returns the parsed
 * dictionary without installing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;
using LitJson;
using calmefen;
using TorreDor;
using strange.extensions.mediation.impl;

namespace TorreDor
{
    public class LocalizationService : MonoBehaviour, ILocalizationService
    {
        private const string LOCALIZATION_FILES_PATH = "Configuration/";
        private const string DEFAULT_LANG = "en";

        private IDictionary<String, String> _map = new Dictionary<String, String>();

        public string GetText(string key, params object[] values)
        {
            return this.GetTextValue(key, values);
        }

        /// <summary>
        /// The amount is placed first, so it becomes {0} in the text. For example, a key ("item",
        /// "items") with amount 3 picks "items" and receives the values [3, ...].
        /// </summary>
        public string GetText(LocalizationKey key, int amount, params object[] values)
        {
            object[] newValues = new object[values.Length + 1];
            newValues[0] = amount;
            Array.Copy(values, 0, newValues, 1, values.Length);
            return this.GetTextValue(key.GetKey(amount), newValues);
        }

        private string GetTextValue(string key, object[] values)
        {
            string result;
            lock (_map)
            {
                result = _map.ContainsKey(key) ? _map[key] : key;
            }

            // Without arguments, the text is returned unformatted, so literal braces survive.
            if (values != null && values.Length > 0)
            {
                result = string.Format(result, values);
            }
            //azure wiki 中使用 "\n" 的字符串代替换行
            result = result.Replace("\\n", "\n");
            return result;
        }
        public void SetDataFromConfig(string config)
        {
            Dictionary<string, string> keyValueCollection = new Dictionary<string, string>();
            try{
                var translations = JsonMapper.ToObject<Dictionary<string, string>>(config);
                // If parsing yields null, the previous map stays in use.
                if (translations != null)
                {
                    keyValueCollection = translations;
                    _map = keyValueCollection;
                    Log.Info("LOCALIZATION : SUCCESS");
                }
            }
            catch (Exception inner)
            {
                // A parse error also leaves the previous map in place.
                Log.Error("LOCALIZATION : FAILED TO READ DATA (PARSING FAILED)", inner.Message);
            }
        }

        private IDictionary<String, String> GetData(String lang)
        {
            Dictionary<string, string> keyValueCollection = new Dictionary<string, string>();

            String dataPath = LOCALIZATION_FILES_PATH + lang;
            Log.Info("LOCALIZATION : TRY TO READ DATA FROM " + dataPath);
            var textAsset = calmefen.ResourcesEx.LoadResourcesOrLocal(dataPath) as TextAsset;
            // A missing language file falls back to the English file.
            if (textAsset == null)
            {
                Log.Info("LOCALIZATION : USING DEFAULT LANGUAGE en");
                dataPath = LOCALIZATION_FILES_PATH + DEFAULT_LANG;
                textAsset = calmefen.ResourcesEx.LoadResourcesOrLocal(dataPath) as TextAsset;
            }

            if (textAsset != null)
            {
                try
                {
                    var translations = JsonMapper.ToObject<Dictionary<string, string>>(textAsset.text);
                    if (keyValueCollection != null)
                    {
                        keyValueCollection = translations;
                        Log.Info("LOCALIZATION : SUCCESS");
                    }
                }
                catch (Exception inner)
                {
                    Log.Error("LOCALIZATION : FAILED TO READ DATA (PARSING FAILED)", inner.Message);
                }
            }
            else
            {
                Log.Info("LOCALIZATION : FAILED TO READ DATA (DATA NOT FOUND)");
            }
            // Returns an empty dictionary when no file was found or parsing failed.
            return keyValueCollection;
        }

        public class LocalizationKey
        {
            private readonly String _singular;
            private readonly String _plural;

            public LocalizationKey(String key)
            {
                _singular = key;
            }

            public LocalizationKey(String singular, String plural)
            {
                _singular = singular;
                _plural = plural;
            }

            public String GetKey(int num)
            {
                // Any count other than 1, including 0, picks the plural form. A key built without
                // a plural always returns the singular.
                return (num != 1 && _plural != null) ? _plural : _singular;
            }
        }
    }
}
