/*
 * Google Play configuration set through chainable calls: the public key, verbose logging, and
 * relaying native logs to Unity.
 */
namespace Alsanor.Services.InAppPurchase.Configuration {

	public interface IGooglePlayConfiguration : IStoreConfiguration {

		IGooglePlayConfiguration SetPublicKey (string key);

		IGooglePlayConfiguration EnableVeboseLogging ();

		IGooglePlayConfiguration EnableRelayLoggingToUnity ();

	}

}
