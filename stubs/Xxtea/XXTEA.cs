// Stands in for xxtea-dotnet (Xxtea.XXTEA): XXTEA (corrected block TEA) over bytes, written from the algorithm.
// The key is its UTF-8 bytes cut or zero-padded to 16; the plain data's length is kept in an extra word, so decrypting
// gives back exactly the bytes that were encrypted (null if the data or key is wrong).
using System;
using System.Text;

namespace Xxtea
{
    public static class XXTEA
    {
        const uint Delta = 0x9E3779B9;

        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            if (data.Length == 0)
            {
                return data;
            }
            return ToBytes(Encrypt(ToWords(data, true), ToWords(FixKey(key), false)), false);
        }

        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            if (data.Length == 0)
            {
                return data;
            }
            return ToBytes(Decrypt(ToWords(data, false), ToWords(FixKey(key), false)), true);
        }

        public static string EncryptToBase64String(string data, string key)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(data), Encoding.UTF8.GetBytes(key)));
        }

        public static string DecryptBase64StringToString(string data, string key)
        {
            byte[] plain = Decrypt(Convert.FromBase64String(data), Encoding.UTF8.GetBytes(key));
            return plain == null ? null : Encoding.UTF8.GetString(plain);
        }

        static uint MX(uint sum, uint y, uint z, int p, uint e, uint[] k)
        {
            return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
        }

        static uint[] Encrypt(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            if (n < 1)
            {
                return v;
            }
            uint z = v[n], y, sum = 0;
            for (int q = 6 + 52 / (n + 1); q > 0; q--)
            {
                sum += Delta;
                uint e = (sum >> 2) & 3;
                int p;
                for (p = 0; p < n; p++)
                {
                    y = v[p + 1];
                    z = v[p] += MX(sum, y, z, p, e, k);
                }
                y = v[0];
                z = v[n] += MX(sum, y, z, p, e, k);
            }
            return v;
        }

        static uint[] Decrypt(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            if (n < 1)
            {
                return v;
            }
            uint z, y = v[0];
            uint sum = unchecked((uint)(6 + 52 / (n + 1)) * Delta);
            while (sum != 0)
            {
                uint e = (sum >> 2) & 3;
                int p;
                for (p = n; p > 0; p--)
                {
                    z = v[p - 1];
                    y = v[p] -= MX(sum, y, z, p, e, k);
                }
                z = v[n];
                y = v[0] -= MX(sum, y, z, p, e, k);
                sum -= Delta;
            }
            return v;
        }

        static byte[] FixKey(byte[] key)
        {
            var fixedKey = new byte[16];
            Array.Copy(key, fixedKey, Math.Min(16, key.Length));
            return fixedKey;
        }

        // Little-endian words; with withLength the byte count is appended as one more word.
        static uint[] ToWords(byte[] data, bool withLength)
        {
            int n = (data.Length + 3) >> 2;
            var words = new uint[withLength ? n + 1 : n];
            for (int i = 0; i < data.Length; i++)
            {
                words[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
            }
            if (withLength)
            {
                words[n] = (uint)data.Length;
            }
            return words;
        }

        static byte[] ToBytes(uint[] words, bool withLength)
        {
            int n = words.Length << 2;
            if (withLength)
            {
                int m = (int)words[words.Length - 1];
                n -= 4;
                if (m < n - 3 || m > n)
                {
                    return null;
                }
                n = m;
            }
            var bytes = new byte[n];
            for (int i = 0; i < n; i++)
            {
                bytes[i] = (byte)(words[i >> 2] >> ((i & 3) << 3));
            }
            return bytes;
        }
    }
}
