/*
 * The device language as the short code the game's language tables use ("jp" for Japanese, "en" for
 * English and for any language the game has no table for).
 */
using UnityEngine;

namespace Alsanor.Utils
{
    public static class Language
    {
        public const string JAPANESE = "jp";
        public const string ENGLISH = "en";

        public static string SystemLanguageISOCode(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.Japanese:
                    return JAPANESE;
                default:
                    return ENGLISH;
            }
        }

        /// <summary>
        /// True when the device language is Japanese.
        /// </summary>
        public static bool IsJapanese
        {
            get { return SystemLanguageISOCode(Application.systemLanguage) == JAPANESE; }
        }
    }
}
