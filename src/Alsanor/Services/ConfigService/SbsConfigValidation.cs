/*
 * Checks that a config body was signed by the server: the signature header is the Base64 RSA
 * (PKCS#1 v1.5) signature of the body's UTF-8 bytes, the algorithm header names the hash (SHA1,
 * SHA256, SHA384 or SHA512; SHA256 when absent) and the public key is a Base64 X.509
 * SubjectPublicKeyInfo. Anything missing, malformed or not matching is invalid.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Alsanor.Services.ConfigService
{
    public static class SbsConfigValidation
    {
        public static bool VerifySBSResponse(string body, string signature, string signatureAlgo, string publicKey)
        {
            if (string.IsNullOrEmpty(body) || string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(publicKey))
            {
                return false;
            }

            var algo = (signatureAlgo ?? "SHA256").ToUpperInvariant().Replace("-", "");
            HashAlgorithmName hash;
            if (algo.Contains("SHA512")) hash = HashAlgorithmName.SHA512;
            else if (algo.Contains("SHA384")) hash = HashAlgorithmName.SHA384;
            else if (algo.Contains("SHA256")) hash = HashAlgorithmName.SHA256;
            else if (algo.Contains("SHA1")) hash = HashAlgorithmName.SHA1;
            else return false;

            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(body), Convert.FromBase64String(signature), hash, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
