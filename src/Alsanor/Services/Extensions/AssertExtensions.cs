/*
 * Treats a null reference or an empty string as missing and anything else as present.
 */
namespace Alsanor.Services.Extensions
{
    public static class AssertExtensions
    {
        public static bool IsNotNull(this object obj)
        {
            if (obj is string)
            {
                return !string.IsNullOrEmpty(obj as string);
            }

            return obj != null;
        }
    }
}
