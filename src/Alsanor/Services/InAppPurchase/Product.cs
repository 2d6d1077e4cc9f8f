namespace Alsanor.Services.InAppPurchase
{
	//models/DTO value objects (not to be confused with products from /user-service)
	public class Product {
		public string productId;
		public string title;
		public string description;
		public float priceAmount;
		public string currencyCode;
		public string priceText;
        //this should not be floating point due to precision issues. Solution: Still store it a string
		public string priceAmountMicros;

		public Product () {
		}
	}
}
