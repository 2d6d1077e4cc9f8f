using System.Collections.Generic;
using Alsanor.Services.InAppPurchase.Stores;

namespace Alsanor.Services.InAppPurchase.Configuration
{
    /// <summary>
    /// Collects the product ids and the store configuration.
    /// </summary>
    public class ConfigurationBuilder
    {
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(id);
            return this;
        }

        public ConfigurationBuilder AddConsumableProducts(IEnumerable<string> products)
        {
            foreach (var productId in products)
            {
                AddProduct(productId, ProductType.Consumable);
            }
            return this;
        }
        
        /// <summary>
        /// The actual instantiated store implementation chosen.
        /// </summary>
        private IStoreConfiguration _configuration;
        
        public List<string> products = new List<string>(); 
       
        /// <summary>
        /// Configure specific technology store
        /// </summary>
        /// <typeparam name="T">IStoreConfiguration</typeparam>
        /// <returns>IStoreConfiguration</returns>
        public T Configure<T>()
            where T : IStoreConfiguration
        {
            if (_configuration == null)
            {
                if(typeof(T).IsAssignableFrom(typeof(AppleStore))) 
                {
                    _configuration = new AppleStore(null);
                }
                else if(typeof(T).IsAssignableFrom(typeof(GooglePlayStore)))
                {
                    _configuration = new GooglePlayStore(null);
                }
                else
                {
                    _configuration = new StubStore();
                }
            }
            return (T)_configuration;
        }
    
        /// <summary>
        /// Creates a store instance based on this configuration instance.
        /// </summary>
        /// <returns>The configured store.</returns>
        public IUnityStore InstantiateStore()
        {
            return (IUnityStore) _configuration;
        }
    }
}
