namespace Alsanor.Services.Identity
{
	/// <summary>
	/// Identity providers are types, that encapsulate acquiring information for accounts
	/// from other sources like login providers.
	/// </summary>
	public class PrimaryIdentityProvider : IIdentityProvider
	{
		private readonly IIdentityProvider _identityProvider;
		public PrimaryIdentityProvider(IIdentityProvider identityProvider)
		{
			_identityProvider = identityProvider;
		}

		public string Id => _identityProvider.Id;

		public void Authenticate(AuthenticationResultHandler resultHandler)
		{
			_identityProvider.Authenticate(resultHandler);
		}
	}
}
