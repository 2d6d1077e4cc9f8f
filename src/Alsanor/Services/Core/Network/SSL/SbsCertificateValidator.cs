/*
 * Accepts a server certificate only when it builds a valid chain to a trusted root of this
 * machine (revocation is not checked, that would need the network).
 */
using System.Security.Cryptography.X509Certificates;

namespace Alsanor.Services.Core.Network.SSL
{
    public class SbsCertificateValidator : ISbsCertificateValidator
    {
        public bool IsCertificateValid(X509Certificate certificate)
        {
            if (certificate == null)
            {
                return false;
            }

            using (var chain = new X509Chain())
            using (var certificate2 = new X509Certificate2(certificate))
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return chain.Build(certificate2);
            }
        }
    }
}
