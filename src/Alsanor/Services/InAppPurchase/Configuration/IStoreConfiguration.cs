/*
 * Common base of the store-specific configurations that ConfigurationBuilder.Configure hands out.
 */
namespace Alsanor.Services.InAppPurchase.Configuration
{
    public interface IStoreConfiguration
    {
    }
}
