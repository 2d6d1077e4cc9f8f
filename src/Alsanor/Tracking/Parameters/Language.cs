/*
 * The device language code sent with tracking ("jp", "en"), see Alsanor.Utils.Language.
 */
namespace Alsanor.Tracking.Parameters
{
    public static class Language
    {
        public static string SystemLanguageISOCode()
        {
            return Alsanor.Utils.Language.SystemLanguageISOCode(UnityEngine.Application.systemLanguage);
        }
    }
}
