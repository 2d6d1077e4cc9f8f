/*
 * Hash helpers for the A/B test buckets: the MD5 of a text's UTF-8 bytes as 32 lower-case hex
 * characters, and the value (0-15) of one hex character.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Alsanor.Services.Utilities
{
    public static class CryptoUtils
    {
        public static char[] GetMD5Chars(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant().ToCharArray();
        }

        public static int HexCharToHexInt(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            throw new ArgumentException("Not a hex character: " + c);
        }
    }
}
