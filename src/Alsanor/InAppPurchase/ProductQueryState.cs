/*
 * Outcome of a product query; None is declared last, so the zero value is InProgress, not None.
 */
namespace Alsanor.InAppPurchase {

	public enum ProductQueryState {
		InProgress,
		Success,
		LessThanExpected,
		PaymentIsDisabled,
		Failed,
		None
	}
}
