/*
 * Holds an Apple product record and the native Apple store bridge. The bridge checks whether
 * payments are allowed, requests products, adds payments with a quantity and user name, and
 * finishes transactions by id. Product and transaction data come back as strings.
 */
namespace Alsanor.Services.InAppPurchase.Stores {

	public struct AppleProduct {
		public string productId;

		public string title;

		public string description;

        public float priceAmount;
        public string currencyCode;
    	public string priceText;
	}

	public interface INativeAppleStore {
		bool CanMakePayments();

		void AddPayment (string productId, int quantity, string appUserName);

		void FinishTransaction(string transactionId);

		void GetProducts(string[] productIds, int count);

		string ProductForId(string productId);

		string TransactionDataForId (string transactionId);

		void SetGameObjectName (string gameObjectName);

		void SetVerboseLogging(bool b);
	}
}
