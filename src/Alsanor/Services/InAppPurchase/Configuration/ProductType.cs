/*
 * Only consumable products are modeled; Consumable is zero, so it is also the unset value.
 */
namespace Alsanor.Services.InAppPurchase.Configuration {

	public enum ProductType {
		Consumable
	}

}
