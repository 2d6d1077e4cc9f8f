/*
 * Errors of the server client: a signature that does not match its content, a signed request
 * made without complete credentials, and a request that got no usable answer.
 */
using System;

namespace Alsanor.Services.Core.Exceptions
{
    public class SbsInvalidSignatureException : Exception
    {
        public string Resource { get; private set; }
        public string Body { get; private set; }
        public string Signature { get; private set; }

        public SbsInvalidSignatureException(string resource, string body, string signature)
            : base("Invalid signature for " + resource)
        {
            Resource = resource;
            Body = body;
            Signature = signature;
        }
    }

    public class SbsCredentialsNotProvidedException : Exception
    {
        public SbsCredentialsNotProvidedException(string message) : base(message) { }
    }

    public class SbsNetworkingRequestFailedException : Exception
    {
        public SbsNetworkingRequestFailedException(string message) : base(message) { }
    }
}
