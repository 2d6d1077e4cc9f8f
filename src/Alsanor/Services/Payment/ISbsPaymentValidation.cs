/*
 * Validates store receipts for the App Store, using a transaction and bundle id, or for Google
 * Play, using a signature, and both pass tracking data. Results keep a failure apart from an error
 * and flag receipts already validated.
 */
using System.Collections.Generic;

namespace Alsanor.Services.Payment {

	public interface ISbsPaymentValidation {

		PaymentValidationResult ValidateAppStoreReceipt(string receiptInBase64, Dictionary<string, object> trackingData, string transactionId, string bundleId);

		PaymentValidationResult ValidateGooglePlayReceipt(string receiptInBase64, string signature, Dictionary<string, object> trackingData);
	}

	public enum PaymentValidationResult {
		Success,
		Failure,
		Error,
		AlreadyValidated
	}

	public enum PaymentValidationStores {
		ios,
		google
	}
}
