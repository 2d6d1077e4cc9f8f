namespace Alsanor.Services.InAppPurchase.Configuration
{
    /// <summary>
    /// Defines a product by its id, its store-specific id and its type.
    /// </summary>
    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;

        /// <summary>
        /// The type of product being defined.
        /// </summary>
        public ProductType type;
        
        public ProductDefinition(string id, ProductType type)
        {
            storeSpecificId = this.id = id;
            this.type = type;
        }
    }
}
