/*
 * Store backend that reports through the IStoreCallback given to Initialize; a purchase carries a
 * developer payload and is finished by product id.
 */
namespace Alsanor.Services.InAppPurchase.Stores {

	public interface IUnityStore {

		void FinishTransaction(string productId);

		void Purchase(string productId, string developerPayload);
		void RetrieveProducts(string[] products);

		void Initialize (IStoreCallback callback);

		void RefreshProductsAndTransactions ();
	}
}
