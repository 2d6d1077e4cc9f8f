using System.Collections.Generic;

namespace Alsanor.Services.InAppPurchase
{
	public class Transaction {
		public StoreId storeId;
		public string transactionId;
		public string productId;

		public string receiptInBase64;  

		// only set on Google
		public string signature; 

		// tracking info (mkt project data)
		public Dictionary<string, object> trackingData = new Dictionary<string, object>();

		public Transaction () {
		}
	}
}
