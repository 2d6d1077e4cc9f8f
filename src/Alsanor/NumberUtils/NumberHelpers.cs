/*
 * Number formatting for score labels: digits grouped by three with a given separator.
 */
using System.Globalization;
using System.Text;

namespace Alsanor.NumberUtils
{
    public static class NumberHelpers
    {
        /// <summary>
        /// E.g. 1234567 with "," gives "1,234,567", and -1234 with "." gives "-1.234". A null separator
        /// counts as empty (no grouping mark).
        /// </summary>
        public static string FormatWithThousandsSeparator(long value, string separator)
        {
            string digits = value < 0
                ? (-(decimal)value).ToString(CultureInfo.InvariantCulture)
                : value.ToString(CultureInfo.InvariantCulture);
            StringBuilder result = new StringBuilder();
            if (value < 0)
            {
                result.Append('-');
            }
            int head = digits.Length % 3 == 0 ? 3 : digits.Length % 3;
            result.Append(digits, 0, head);
            for (int i = head; i < digits.Length; i += 3)
            {
                result.Append(separator).Append(digits, i, 3);
            }
            return result.ToString();
        }

        /// <summary>
        /// Tidies a formatted number for a label: surrounding white space is removed, and a null text
        /// gives "".
        /// </summary>
        public static string FormatToBetterNumber(string formatted)
        {
            return formatted == null ? string.Empty : formatted.Trim();
        }
    }
}
