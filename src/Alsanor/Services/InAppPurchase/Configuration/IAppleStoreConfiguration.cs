/*
 * Apple store configuration; each setter returns the same interface, so setting the user name and
 * enabling logging can be chained.
 */
namespace Alsanor.Services.InAppPurchase.Configuration {

	public interface IAppleStoreConfiguration : IStoreConfiguration {

		IAppleStoreConfiguration SetApplicationUserName (string value);

		IAppleStoreConfiguration EnableVeboseLogging ();

	}

}
