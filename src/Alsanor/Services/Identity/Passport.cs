namespace Alsanor.Services.Identity
{
    /// <summary>
    /// The base structure to work with identity providers and identity services.
    /// </summary>
    public class Passport
    {
        /// <summary>
        /// The id of the user account on the corresponding platform.
        /// </summary>
        public string UserId;

        /// <summary>
        /// The public name of the user account on the corresponding platform.
        /// </summary>
        public string UserName;

        /// <summary>
        /// The id of the identity provider.
        /// </summary>
        public string ProviderId;
    }
}
