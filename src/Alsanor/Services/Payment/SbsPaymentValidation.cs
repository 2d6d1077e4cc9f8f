/*
 * Asks the server to validate a store receipt for the current user (POST
 * /users/{user}/payments/{ios|google}, signed). The answer's status decides: 200/201/204 Success,
 * 409 AlreadyValidated, 400/402/403/422 Failure; any other status, a failed request or missing
 * credentials give Error.
 */
using System;
using System.Collections.Generic;
using Promises;
using Alsanor.CoreServices.Identity;
using Alsanor.Services.Core.Network;

namespace Alsanor.Services.Payment
{
    /// <summary>
    /// Builds a store-specific request body and sends both stores through Validate, which needs a
    /// user context from the injected authentication, sends one request through the injected
    /// networking and maps the outcome to a PaymentValidationResult. The Google Play check also has
    /// a promise-returning form that wraps the same synchronous call.
    /// </summary>
    public class SbsPaymentValidation : ISbsPaymentValidation
    {
        private readonly SbsNetworking _networking;
        private readonly SbsAuthentication _authentication;

        public SbsPaymentValidation(SbsNetworking networking, SbsAuthentication authentication)
        {
            _networking = networking;
            _authentication = authentication;
        }

        public PaymentValidationResult ValidateAppStoreReceipt(string receiptInBase64, Dictionary<string, object> trackingData,
                                                               string transactionId, string bundleId)
        {
            // The store enum value is passed on as its name through ToString in Validate, so
            // renaming the ios member changes what is sent; trackingData goes into the body as a
            // nested object under its own key.
            return Validate(PaymentValidationStores.ios, new Dictionary<string, object>
            {
                {"receipt", receiptInBase64},
                {"transaction_id", transactionId},
                {"bundle_id", bundleId},
                {"tracking_data", trackingData}
            });
        }

        public PaymentValidationResult ValidateGooglePlayReceipt(string receiptInBase64, string signature, Dictionary<string, object> trackingData)
        {
            // Google Play bodies carry the store's signature in place of the transaction and
            // bundle ids sent for the App Store.
            return Validate(PaymentValidationStores.google, new Dictionary<string, object>
            {
                {"receipt", receiptInBase64},
                {"signature", signature},
                {"tracking_data", trackingData}
            });
        }

        public Promise<PaymentValidationResult> ValidateGooglePlayReceiptAsync(string receiptInBase64, string signature,
                                                                               Dictionary<string, object> trackingData)
        {
            // The promise resolves with exactly what the synchronous call returns, so a failed
            // send still arrives as a resolved Error rather than a rejection.
            return Promise.WithAction(() => ValidateGooglePlayReceipt(receiptInBase64, signature, trackingData));
        }

        private PaymentValidationResult Validate(PaymentValidationStores store, Dictionary<string, object> body)
        {
            var userContext = _authentication.GetUserContext();
            // Without a user context no request is sent at all; the result is Error rather than
            // Failure, which callers can tell apart from a receipt the server rejected.
            if (userContext == null)
            {
                return PaymentValidationResult.Error;
            }

            SbsResponse response;
            // Exceptions from building the request as well as from sending it are caught here and
            // become Error instead of reaching the caller.
            try
            {
                response = _networking.SendRequest(
                    _networking.RequestFactory.CreatePaymentValidationRequest(userContext, store.ToString(), body));
            }
            catch (Exception)
            {
                return PaymentValidationResult.Error;
            }

            switch ((int) response.StatusCode)
            {
                case 200:
                case 201:
                case 204:
                    return PaymentValidationResult.Success;
                case 409:
                    return PaymentValidationResult.AlreadyValidated;
                case 400:
                case 402:
                case 403:
                case 422:
                    return PaymentValidationResult.Failure;
                // Any status not listed, for example 404 or 500, gives Error, the same result as a
                // failed send.
                default:
                    return PaymentValidationResult.Error;
            }
        }
    }
}
