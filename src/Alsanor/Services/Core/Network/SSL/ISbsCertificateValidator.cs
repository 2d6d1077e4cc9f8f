/*
 * Decides whether an X.509 certificate presented during a secure connection is accepted.
 */
using System.Security.Cryptography.X509Certificates;

namespace Alsanor.Services.Core.Network.SSL {

	public interface ISbsCertificateValidator {

		bool IsCertificateValid(X509Certificate certificate);
	}
}
